/*
 * Keeps the native dialog modes in their own namespace, separating a web-view dialog from
 * app-switch sharing.
 */
namespace NativeDialogModes
{
	public enum eModes
	{
		WEBVIEW_DIALOG_MODE,
		FAST_APP_SWITCH_SHARE_DIALOG
	}
}
