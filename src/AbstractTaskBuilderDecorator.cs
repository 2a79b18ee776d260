/*
 * Base for builders that hold an inner builder and pass BuildTask on to it, before or after their
 * own work.
 */
using UnityEngine;

public abstract class AbstractTaskBuilderDecorator : AbstractOrderTaskBuilder
{
    protected AbstractOrderTaskBuilder _internalBuilder;

    public AbstractTaskBuilderDecorator(ProtoOrderTaskBuilder builderData, AbstractOrderTaskBuilder internalBuilder) : base(builderData)
    {
        _internalBuilder = internalBuilder;
    }
}
