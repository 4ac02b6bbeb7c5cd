/*
 * Exposes a two-channel module's readings and states as WPF dependency properties that can be
 * bound and styled, and pushes slider values to their binding sources when a mouse or key
 * interaction ends. Each property is a static DependencyProperty registered on ModuleControl plus
 * a CLR wrapper that only calls GetValue or SetValue, so values live in the WPF property system
 * rather than in fields. Channel 1 and channel 2 carry matching sets of members, while
 * DisableMutes and Bridged have no per-channel twin. Both input handlers share UpdateSliderValue,
 * which commits a slider's Value through its binding expression.
 */
using System.Windows;
using System.Windows.Controls;
using brareTro.Model;
using System.Windows.Input;

namespace AmpMonitor.Design.UserControls
{
	public partial class ModuleControl
	{
		/// <summary>
		/// Each registered name must equal its wrapper's property name, because bindings and XAML
		/// setters find the property by that name and call SetValue directly, bypassing the CLR
		/// wrapper; for the same reason, keep the wrappers free of extra logic.
		/// </summary>
		public static readonly DependencyProperty DisableMutesProperty = DependencyProperty.Register("DisableMutes", typeof(bool), typeof(ModuleControl), new UIPropertyMetadata(false));

		/// <summary>
		/// Channel1Mute is a bool stored separately from the TriStateEnum Channel1Muted below;
		/// setting one does not change the other in this class.
		/// </summary>
		public static readonly DependencyProperty Channel1MuteProperty = DependencyProperty.Register("Channel1Mute", typeof(bool), typeof(ModuleControl), new UIPropertyMetadata(false));
		/// <summary>
		/// Defaults are written as 0.0 because the metadata default must match the registered type
		/// exactly: an int literal 0 would make Register throw when the class is first initialized.
		/// </summary>
		public static readonly DependencyProperty Channel1VoltageProperty = DependencyProperty.Register("Channel1Voltage", typeof(double), typeof(ModuleControl), new UIPropertyMetadata(0.0));
		public static readonly DependencyProperty Channel1CurrentProperty = DependencyProperty.Register("Channel1Current", typeof(double), typeof(ModuleControl), new UIPropertyMetadata(0.0));
		public static readonly DependencyProperty Channel1PreProperty = DependencyProperty.Register("Channel1Pre", typeof(double), typeof(ModuleControl), new UIPropertyMetadata(0.0));
		public static readonly DependencyProperty Channel1PostProperty = DependencyProperty.Register("Channel1Post", typeof(double), typeof(ModuleControl), new UIPropertyMetadata(0.0));
		public static readonly DependencyProperty Channel1LevelProperty = DependencyProperty.Register("Channel1Level", typeof(double), typeof(ModuleControl), new UIPropertyMetadata(0.0));
		/// <summary>
		/// Flag-like properties use TriStateEnum with Off as the default, so an unset control reads
		/// every flag as Off.
		/// </summary>
		public static readonly DependencyProperty Channel1DCProperty = DependencyProperty.Register("Channel1DC", typeof(TriStateEnum), typeof(ModuleControl), new UIPropertyMetadata(TriStateEnum.Off));
		public static readonly DependencyProperty Channel1ShortProperty = DependencyProperty.Register("Channel1Short", typeof(TriStateEnum), typeof(ModuleControl), new UIPropertyMetadata(TriStateEnum.Off));
		public static readonly DependencyProperty Channel1HPFProperty = DependencyProperty.Register("Channel1HPF", typeof(TriStateEnum), typeof(ModuleControl), new UIPropertyMetadata(TriStateEnum.Off));
		public static readonly DependencyProperty Channel1ClipProperty = DependencyProperty.Register("Channel1Clip", typeof(TriStateEnum), typeof(ModuleControl), new UIPropertyMetadata(TriStateEnum.Off));
		public static readonly DependencyProperty Channel1MutedProperty = DependencyProperty.Register("Channel1Muted", typeof(TriStateEnum), typeof(ModuleControl), new UIPropertyMetadata(TriStateEnum.Off));
		/// <summary>
		/// Bridged is declared once for the whole control, not per channel, even though it sits
		/// with the channel 1 fields.
		/// </summary>
		public static readonly DependencyProperty BridgedProperty = DependencyProperty.Register("Bridged", typeof(TriStateEnum), typeof(ModuleControl), new UIPropertyMetadata(TriStateEnum.Off));

		/// <summary>
		/// The channel 2 registrations mirror channel 1 name for name and default for default; a
		/// property added to one channel needs its twin here and a matching wrapper.
		/// </summary>
		public static readonly DependencyProperty Channel2MuteProperty = DependencyProperty.Register("Channel2Mute", typeof(bool), typeof(ModuleControl), new UIPropertyMetadata(false));
		public static readonly DependencyProperty Channel2VoltageProperty = DependencyProperty.Register("Channel2Voltage", typeof(double), typeof(ModuleControl), new UIPropertyMetadata(0.0));
		public static readonly DependencyProperty Channel2CurrentProperty = DependencyProperty.Register("Channel2Current", typeof(double), typeof(ModuleControl), new UIPropertyMetadata(0.0));
		public static readonly DependencyProperty Channel2PreProperty = DependencyProperty.Register("Channel2Pre", typeof(double), typeof(ModuleControl), new UIPropertyMetadata(0.0));
		public static readonly DependencyProperty Channel2PostProperty = DependencyProperty.Register("Channel2Post", typeof(double), typeof(ModuleControl), new UIPropertyMetadata(0.0));
		public static readonly DependencyProperty Channel2LevelProperty = DependencyProperty.Register("Channel2Level", typeof(double), typeof(ModuleControl), new UIPropertyMetadata(0.0));
		public static readonly DependencyProperty Channel2DCProperty = DependencyProperty.Register("Channel2DC", typeof(TriStateEnum), typeof(ModuleControl), new UIPropertyMetadata(TriStateEnum.Off));
		public static readonly DependencyProperty Channel2ShortProperty = DependencyProperty.Register("Channel2Short", typeof(TriStateEnum), typeof(ModuleControl), new UIPropertyMetadata(TriStateEnum.Off));
		public static readonly DependencyProperty Channel2HPFProperty = DependencyProperty.Register("Channel2HPF", typeof(TriStateEnum), typeof(ModuleControl), new UIPropertyMetadata(TriStateEnum.Off));
		public static readonly DependencyProperty Channel2ClipProperty = DependencyProperty.Register("Channel2Clip", typeof(TriStateEnum), typeof(ModuleControl), new UIPropertyMetadata(TriStateEnum.Off));
		public static readonly DependencyProperty Channel2MutedProperty = DependencyProperty.Register("Channel2Muted", typeof(TriStateEnum), typeof(ModuleControl), new UIPropertyMetadata(TriStateEnum.Off));

		/// <summary>
		/// Property values start at the registered defaults until a binding or setter changes them.
		/// </summary>
		public ModuleControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Each wrapper casts the boxed value from GetValue back to the registered type; the cast
		/// holds because SetValue rejects values of any other type.
		/// </summary>
		public bool DisableMutes
		{
			get { return (bool)GetValue(DisableMutesProperty); }
			set { SetValue(DisableMutesProperty, value); }
		}

		public bool Channel1Mute
		{
			get { return (bool)GetValue(Channel1MuteProperty); }
			set { SetValue(Channel1MuteProperty, value); }
		}

		public double Channel1Voltage
		{
			get { return (double)GetValue(Channel1VoltageProperty); }
			set { SetValue(Channel1VoltageProperty, value); }
		}

		public double Channel1Current
		{
			get { return (double)GetValue(Channel1CurrentProperty); }
			set { SetValue(Channel1CurrentProperty, value); }
		}

		public double Channel1Pre
		{
			get { return (double)GetValue(Channel1PreProperty); }
			set { SetValue(Channel1PreProperty, value); }
		}

		public double Channel1Post
		{
			get { return (double)GetValue(Channel1PostProperty); }
			set { SetValue(Channel1PostProperty, value); }
		}

		public double Channel1Level
		{
			get { return (double)GetValue(Channel1LevelProperty); }
			set { SetValue(Channel1LevelProperty, value); }
		}

		public TriStateEnum Channel1DC
		{
			get { return (TriStateEnum)GetValue(Channel1DCProperty); }
			set { SetValue(Channel1DCProperty, value); }
		}

		public TriStateEnum Channel1Short
		{
			get { return (TriStateEnum)GetValue(Channel1ShortProperty); }
			set { SetValue(Channel1ShortProperty, value); }
		}

		public TriStateEnum Channel1HPF
		{
			get { return (TriStateEnum)GetValue(Channel1HPFProperty); }
			set { SetValue(Channel1HPFProperty, value); }
		}

		public TriStateEnum Channel1Clip
		{
			get { return (TriStateEnum)GetValue(Channel1ClipProperty); }
			set { SetValue(Channel1ClipProperty, value); }
		}

		public TriStateEnum Channel1Muted
		{
			get { return (TriStateEnum)GetValue(Channel1MutedProperty); }
			set { SetValue(Channel1MutedProperty, value); }
		}

		public TriStateEnum Bridged
		{
			get { return (TriStateEnum)GetValue(BridgedProperty); }
			set { SetValue(BridgedProperty, value); }
		}

		public bool Channel2Mute
		{
			get { return (bool)GetValue(Channel2MuteProperty); }
			set { SetValue(Channel2MuteProperty, value); }
		}

		public double Channel2Voltage
		{
			get { return (double)GetValue(Channel2VoltageProperty); }
			set { SetValue(Channel2VoltageProperty, value); }
		}

		public double Channel2Current
		{
			get { return (double)GetValue(Channel2CurrentProperty); }
			set { SetValue(Channel2CurrentProperty, value); }
		}

		public double Channel2Pre
		{
			get { return (double)GetValue(Channel2PreProperty); }
			set { SetValue(Channel2PreProperty, value); }
		}

		public double Channel2Post
		{
			get { return (double)GetValue(Channel2PostProperty); }
			set { SetValue(Channel2PostProperty, value); }
		}

		public double Channel2Level
		{
			get { return (double)GetValue(Channel2LevelProperty); }
			set { SetValue(Channel2LevelProperty, value); }
		}

		public TriStateEnum Channel2DC
		{
			get { return (TriStateEnum)GetValue(Channel2DCProperty); }
			set { SetValue(Channel2DCProperty, value); }
		}

		public TriStateEnum Channel2Short
		{
			get { return (TriStateEnum)GetValue(Channel2ShortProperty); }
			set { SetValue(Channel2ShortProperty, value); }
		}

		public TriStateEnum Channel2HPF
		{
			get { return (TriStateEnum)GetValue(Channel2HPFProperty); }
			set { SetValue(Channel2HPFProperty, value); }
		}

		public TriStateEnum Channel2Clip
		{
			get { return (TriStateEnum)GetValue(Channel2ClipProperty); }
			set { SetValue(Channel2ClipProperty, value); }
		}

		public TriStateEnum Channel2Muted
		{
			get { return (TriStateEnum)GetValue(Channel2MutedProperty); }
			set { SetValue(Channel2MutedProperty, value); }
		}

		/// <summary>
		/// Mouse-up and key-up both route to UpdateSliderValue, so a value is committed when a
		/// drag, click or key press ends.
		/// </summary>
		private void OnLeftMouseButtonReleased(object sender, MouseButtonEventArgs e)
		{
			UpdateSliderValue(sender);
		}

		/// <summary>
		/// Keyboard adjustments are committed the same way as mouse ones.
		/// </summary>
		private void OnPreviewKeyReleased(object sender, KeyEventArgs e)
		{
			UpdateSliderValue(sender);
		}

		/// <summary>
		/// UpdateSource copies the slider's current Value into the bound source property, so the
		/// source changes even when the binding does not push updates on its own.
		/// </summary>
		private void UpdateSliderValue(object sender)
		{
			// The sender must be a Slider: the cast throws InvalidCastException for any other
			// element wired to these handlers.
			var slider = (Slider)sender;
			// GetBindingExpression returns null when Value has no binding, and the null check then
			// makes the call a no-op.
			var expression = slider.GetBindingExpression(Slider.ValueProperty);
			if (expression != null)
				expression.UpdateSource();
		}
	}
}
