/// <summary>
/// What a hardware back button press does after a handler saw it: whether the press is taken at
/// all, and whether the top dialog is then closed for the handler.
/// </summary>
public struct BackButtonFlags
{
	public bool BackButtonEnabled;
	public bool CloseDialogInEngine;
}
