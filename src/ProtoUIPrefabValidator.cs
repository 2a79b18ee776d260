/*
 * Validator attribute whose constructor stores a private required flag and a public
 * requiredComponent Type.
 */
using System;

public class ProtoUIPrefabValidator : DataValidatorAttribute
{
    public Type requiredComponent;
    private bool required;

    public ProtoUIPrefabValidator(bool required, Type requiredComponent)
    {
        this.required = required;
        this.requiredComponent = requiredComponent;
    }
}
