using System;

/// <summary>
/// The member holds the id of an entry of protoType; allowEmpty lets it be empty, and requiredInterface, when given, is an interface the entry
/// must also implement.
/// </summary>
public class ProtoIdReferenceValidator : DataValidatorAttribute
{
	public Type protoType;
	public bool allowEmpty;
	public Type requiredInterface;

	public ProtoIdReferenceValidator()
		: this(typeof(ProtoData), false, null)
	{
	}

	public ProtoIdReferenceValidator(Type protoType)
		: this(protoType, false, null)
	{
	}

	public ProtoIdReferenceValidator(Type protoType, bool allowEmpty)
		: this(protoType, allowEmpty, null)
	{
	}

	public ProtoIdReferenceValidator(Type protoType, bool allowEmpty, Type requiredInterface)
	{
		this.protoType = protoType;
		this.allowEmpty = allowEmpty;
		this.requiredInterface = requiredInterface;
	}
}
