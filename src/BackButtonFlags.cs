/// <summary>
/// What a hardware back button press does after a handler saw it: whether the press is taken at
/// all, whether the top dialog is then closed for the handler, and whether that closing is reported
/// as a dismissal.
/// </summary>
public struct BackButtonFlags
{
	public bool BackButtonEnabled;
	public bool CloseDialogInEngine;
	public bool ReportDialogDismissed;
}
