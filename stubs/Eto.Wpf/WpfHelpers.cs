// Stand-in for the one method that the program uses from Eto's WPF platform package, which is not
// served: it wraps a WPF element in an Eto NativeControlHost.
using System.Windows;

namespace Eto.Forms
{
	public static class WpfHelpers
	{
		public static Control ToEto(this FrameworkElement element)
		{
			return new NativeControlHost(element);
		}
	}
}
