/*
 * Base pair for tabs. TabView casts the controller it is given and passes itself to the
 * controller's OnBeforeInitialize, which stores it as the typed View. Open, Close and Terminate on
 * the view go to the controller's matching hooks.
 */
using UnityEngine;

namespace Scripts.UI.Menus
{
    public abstract class TabController<TView> : ITabController where TView : ITabView
    {
        public virtual TView View { get; protected set; }

        public virtual void OnBeforeInitialize(ITabView view)
        {
            // A view that is not a TView makes this cast throw InvalidCastException.
            View = (TView) view;
        }

        public abstract void OnBeforeTabOpen();

        public abstract void OnBeforeTabClose();

        public abstract void OnBeforeTerminate();
    }

    public abstract class TabView<TController> : MonoBehaviour, ITabView where TController : ITabController
    {
        public virtual TController Controller { get; protected set; }
        
        public virtual void Initialize(ITabController controller)
        {
            Controller = (TController) controller;
            // The controller is stored before the callback, so the controller can already reach
            // this view through Controller.
            Controller.OnBeforeInitialize(this);
        }

        public virtual void Open()
        {
            // Until Initialize sets a controller, Open, Close and Terminate do nothing.
            if (Controller != null)
                Controller.OnBeforeTabOpen();
        }

        public virtual void Close()
        {
            if (Controller != null)
                Controller.OnBeforeTabClose();
        }

        public virtual void Terminate()
        {
            if (Controller != null)
                Controller.OnBeforeTerminate();
        }
    }
}
