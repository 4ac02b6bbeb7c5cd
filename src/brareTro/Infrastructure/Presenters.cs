using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;
using brareTro.Design.Commands;

namespace brareTro.Infrastructure
{
    /// <summary>
    /// Opens a page by its feature name: creates brareTro.Features.&lt;name&gt;.Presenter, binds each
    /// public On&lt;X&gt;() to the button named X in its view, gated by the presenter's Can&lt;X&gt;
    /// Fact where it has one, then shows the view.
    /// </summary>
    public static class Presenters
    {
        public static void Show(string name)
        {
            Create(name, null).Show();
        }

        public static void ShowDialog(string name)
        {
            Create(name, null).ShowDialog();
        }

        /// <summary>
        /// The parameter goes to the presenter's Initialize, as the channel number does for
        /// DspChannel.
        /// </summary>
        public static void ShowDialog(string name, int parameter)
        {
            Create(name, parameter).ShowDialog();
        }

        #region Helper Methods

        private static IPresenter Create(string name, int? parameter)
        {
            var presenterType = Type.GetType(string.Format("brareTro.Features.{0}.Presenter", name), true);
            var presenter = (IPresenter)Activator.CreateInstance(presenterType);

            if (parameter.HasValue)
            {
                presenterType.GetMethod("Initialize").Invoke(presenter, new object[] { parameter.Value });
            }

            BindCommands(presenter, presenterType);
            return presenter;
        }

        private static void BindCommands(IPresenter presenter, Type presenterType)
        {
            var view = (FrameworkElement)presenter.View;

            foreach (var method in presenterType.GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!method.Name.StartsWith("On") || 0 != method.GetParameters().Length) { continue; }

                var buttonName = method.Name.Substring(2);
                var button = view.FindName(buttonName) as ButtonBase;
                if (button == null) { continue; }

                var canExecute = presenterType.GetProperty("Can" + buttonName);
                var fact = canExecute == null ? null : (Fact)canExecute.GetValue(presenter, null);
                var action = method;
                button.Command = new DelegatingCommand(() => action.Invoke(presenter, null), fact);
            }
        }

        #endregion
    }
}
