namespace Scripts.UI.Components
{
    /// <summary>
    /// A text scrolled sideways by TextMeshProUGUIScrollerManager, Speed units per second.
    /// </summary>
    public interface IScroller
    {
        float Speed { get; set; }
        bool ShouldScroll { get; }
        bool IsScrollingEnded { get; }

        void Init();
        void ResetTextPosition();
        void Scroll(float timeDelta);
    }
}
