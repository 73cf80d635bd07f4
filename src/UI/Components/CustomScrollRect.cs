using UnityEngine.UI;

namespace Scripts.UI.Components
{
	/// <summary>
    /// Forces the scrollable view to refresh its size every frame.
	/// </summary>
	public class CustomScrollRect : ScrollRect
	{
        /// <summary>
        /// Recalculates after every base update so content size changes show up the same frame.
        /// </summary>
        protected override void LateUpdate()
        {
            base.LateUpdate();
            // Tries to resize ScrollView.
            this.OnRectTransformDimensionsChange();
        }
	}

}
