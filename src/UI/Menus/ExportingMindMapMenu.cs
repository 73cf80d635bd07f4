/*
 * Shows progress for a mind map export by reusing the loading menu base and the loading menu type,
 * with its own hint text. When progress reports completion, the menu asks the menus manager to
 * close it. If the menu is closed or terminated before completion, sharing is cancelled. After a
 * normal completion the close path sees IsLoadingCompleted as true, so no cancel is issued.
 */
using Scripts.MindMap;
using Scripts.MindMap.Data;
using Scripts.UI.Menus;
using Scripts.Utils;

namespace Scripts.UI.Menus
{
    public class ExportingMindMapMenu : LoadingMenuBase
    {
        public ExportingMindMapMenu(LoadingProgressInfo loadingProgressInfo) : base(loadingProgressInfo)
        {
        }

        /// <summary>
        /// The loading menu type is returned, so the export is shown in the same view used for
        /// loading.
        /// </summary>
        public override Menus MenuType => Menus.LoadingMindMap;

        public override string MenuName => "Exporting Mind Map";

        protected override string HintText => LocalizationManager["loading_mind_map_menu_exporting_hint"];

        protected override void ProcessNewProgressValue()
        {
            // Intermediate progress values need no action here. Only completion triggers the
            // self-close.
            if (LoadingProgressInfo.IsLoadingCompleted)
            {
                MenusManager menusManager = ServiceLocator.Resolve<MenusManager>();
                menusManager.RequestClose(this);
            }
        }

        public override void OnViewClosed()
        {
            base.OnViewClosed();
            // A close that arrives before completion, for example one the user started, cancels
            // the share in progress.
            if (!LoadingProgressInfo.IsLoadingCompleted)
            {
                MindMapShareManager shareManager = ServiceLocator.Resolve<MindMapShareManager>();
                shareManager.CancelSharingMindMap();
            }
        }

        public override void Terminate()
        {
            base.Terminate();
            if (!LoadingProgressInfo.IsLoadingCompleted)
            {
                MindMapShareManager shareManager = ServiceLocator.Resolve<MindMapShareManager>();
                shareManager.CancelSharingMindMap();
            }
        }
    }
}
