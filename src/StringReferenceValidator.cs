/// <summary>
/// The member holds a localization key of the named table (e.g. "Dialogs"); maxLength, when above
/// 0, caps the length of the localized text and allowEmpty lets the key be empty.
/// </summary>
public class StringReferenceValidator : DataValidatorAttribute
{
	public string table;
	public int maxLength;
	public bool allowEmpty;

	public StringReferenceValidator(string table)
		: this(table, 0, false)
	{
	}

	public StringReferenceValidator(string table, int maxLength, bool allowEmpty)
	{
		this.table = table;
		this.maxLength = maxLength;
		this.allowEmpty = allowEmpty;
	}
}
