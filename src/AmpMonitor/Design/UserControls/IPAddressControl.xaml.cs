/*
 * A WPF user control that exposes a Text dependency property and rewrites each edit of the typed
 * text. The TextChanged handler splits the text on dots. It keeps the first four parts that parse
 * as 0 to 255, trims the last character from any other non-empty part, and keeps empty parts and
 * parts past the fourth only as their dots. It then writes the result to Text and moves the caret
 * to the end.
 */
using System.Windows;
using System.Windows.Controls;

namespace AmpMonitor.Design.UserControls
{
	public partial class IPAddressControl : UserControl
	{
		public static DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(IPAddressControl));

		public IPAddressControl()
		{
			InitializeComponent();
		}

		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}


		private void ipBox1_TextChanged(object sender, TextChangedEventArgs e)
		{
			// below is dodgy check if entered number is between 0 and 255.

			string newIpText = "";
			string ipText = (sender as TextBox).Text;
			string[] ipParts = ipText.Split('.');

			if(ipText.Length == 0)
			{
				return;
			}

			int tempResult;
			int count = 0;

			foreach (var ipPart in ipParts)
			{
				count++;
				if (ipPart.Length != 0 && count <= 4)
				{
					if (int.TryParse(ipPart, out tempResult))
					{
						// For example, "1.2.256" splits into "1", "2" and "256", and 256 is out of
						// range, so the last part becomes "25".
						if (tempResult < 0 || tempResult > 255)
						{
							newIpText += ipPart.Substring(0, ipPart.Length - 1);
						}
						else
						{
							newIpText += ipPart;
						}
					}
					else
					{
						newIpText += ipPart.Substring(0, ipPart.Length - 1);
					}
				}

				// A dot follows every part, including empty or dropped ones, so the dot count is
				// kept; the final extra dot is cut off before Text is set.
				newIpText += ".";
			}

			// horror coding of cursor position moved to end when do checks.
			Text = newIpText.Substring(0, newIpText.Length - 1);
			(sender as TextBox).CaretIndex = newIpText.Length;
		}
	}
}
