/*
 * Adds nothing; its own runtime type gives it a ServiceType distinct from the menu panel.
 */
namespace Scripts.UI.Components
{
public class SamsungPopupFixPanel : SamsungMenuFixPanel
{
    
}
}
