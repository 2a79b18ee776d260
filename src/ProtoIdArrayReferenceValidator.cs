using System;

/// <summary>
/// Each id the member holds (an array, or the keys of key/value pairs) is the id of an entry of protoType; allowEmpty lets it be empty, and requiredInterface, when given, is an interface the entry
/// must also implement.
/// </summary>
public class ProtoIdArrayReferenceValidator : DataValidatorAttribute
{
	public Type protoType;
	public bool allowEmpty;
	public Type requiredInterface;

	public ProtoIdArrayReferenceValidator()
		: this(typeof(ProtoData), false, null)
	{
	}

	public ProtoIdArrayReferenceValidator(Type protoType)
		: this(protoType, false, null)
	{
	}

	public ProtoIdArrayReferenceValidator(Type protoType, bool allowEmpty)
		: this(protoType, allowEmpty, null)
	{
	}

	public ProtoIdArrayReferenceValidator(Type protoType, bool allowEmpty, Type requiredInterface)
	{
		this.protoType = protoType;
		this.allowEmpty = allowEmpty;
		this.requiredInterface = requiredInterface;
	}
}
