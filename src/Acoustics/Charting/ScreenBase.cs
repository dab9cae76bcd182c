/*
 * Base for screens that fill a PanelHost's MenuPanel. A subclass supplies its root control through
 * BuildControl, which the base constructor calls. Open sizes that control to the menu panel. It
 * then either adds the control directly when the panel is empty or hands it to a
 * ControlTransition. In both cases the screen is then marked active and reported to the host as
 * the current view.
 */
using System;
using System.Windows.Forms;
using ScienceVirtualLab.Properties;
using App.Controls;
using Controls;

namespace Acoustics.Charting
{
    /// <summary>
    /// GUI容器
    /// </summary>
    abstract class ScreenBase
    {
        public const int PanelWidth = 270;
        public const int HeaderHeight = 40;
        public const int TabHeight = 40;

        protected PanelHost host2;
        protected Control rootControl;
        protected TransitionBase transition;
        /// <summary>
        /// Set by OnActivated and cleared by OnDeactivated; overrides must call the base versions
        /// to keep IsActive accurate.
        /// </summary>
        protected bool isActive2;

        /// <summary>
        /// 创建窗体
        /// </summary>
        public abstract Control BuildControl();

        public bool IsActive()
        {
            return isActive2;
        }

        /// <summary>
        /// BuildControl runs here, before the subclass constructor body; subclass field
        /// initializers have already run, but anything assigned in a subclass constructor is not
        /// yet set.
        /// </summary>
        public ScreenBase(PanelHost host, TransitionBase transition)
        {
            host2 = host;
            this.transition = transition;
            rootControl = BuildControl();
        }

        /// <summary>
        /// 更新窗体大小
        /// </summary>
        public virtual void LayoutRootControl()
        {
            rootControl.Width = host2.MenuPanel.Width;
            rootControl.Height = host2.MenuPanel.Height;
            rootControl.Top = 0;
            rootControl.Left = 0;
        }

        /// <summary>
        /// 进入窗体时代码
        /// </summary>
        public virtual void OnActivated()
        {
            isActive2 = true;
        }

        /// <summary>
        /// 离开窗体时代码
        /// </summary>
        public virtual void OnDeactivated()
        {
            isActive2 = false;
        }

        public void Open()
        {
            LayoutRootControl();
            // Reopening an active screen only resizes it and reruns OnActivated, without a second
            // add or transition.
            if (isActive2)
            {
                OnActivated();
                return;
            }
            if (host2.MenuPanel.Controls.Count == 0)
            {
                host2.MenuPanel.Controls.Add(rootControl);
                OnActivated();
                host2.SetCurrentView(this);
            }
            else
            {
                // Activation is deferred to OnTransitionCompleted, so IsActive stays false while
                // the transition runs.
                new ControlTransition(host2.MenuPanel, rootControl, transition, OnTransitionCompleted).Start();
            }
        }

        public static TransitionBase CreateSlideTransition(int slide = 1)
        {
            return new SlideEffect2(slide, TransitionBase.SlidePath.Horizontal, 45f);
        }

        private void OnTransitionCompleted(object sender, EventArgs e)
        {
            OnActivated();
            host2.SetCurrentView(this);
        }
    }
}
