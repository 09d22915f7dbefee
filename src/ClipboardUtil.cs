using System.Windows.Forms;

namespace Zenranix.RALMETIX
{
	/// <summary>
	/// Clipboard calls can fail with ExternalException while another process holds the clipboard.
	/// These wrappers drop the failure rather than retrying.
	/// </summary>
	public static class ClipboardUtil
	{
		public static void SetText(string text)
		{
			try
			{
				Clipboard.SetText(text);
			}
			catch (System.Runtime.InteropServices.ExternalException)
			{
				// ignore, try again next time..
			}
		}
		
		public static void SetDataObject(object data, bool copy)
		{
			try
			{
				Clipboard.SetDataObject(data, copy);
			}
			catch (System.Runtime.InteropServices.ExternalException)
			{
				// ignore, try again next time..
			}
		}
		
	}
}
