/*
 * Scales the quantity of the task the inner builder produced and then caps it.
 */
using UnityEngine;

public class QuantityCappedTaskDecorator : AbstractTaskBuilderDecorator
{
    public QuantityCappedTaskDecorator(ProtoOrderTaskBuilder builderData, AbstractOrderTaskBuilder internalBuilder) :
        base(builderData, internalBuilder)
    {
    }

    public override OrderTask BuildTask(OrderItemSourcePool sourcePool)
    {
        OrderTask baseTask = _internalBuilder.BuildTask(sourcePool);
        // A null inner task passes through unchanged.
        if (baseTask != null)
        {
            int quantity = baseTask.Quantity;
            float preCapModifier = 1f;

            // The pre-cap modifier applies only when it is positive; otherwise it is 1. For
            // example, a quantity of 7 with a modifier of 1.5 gives floor(10.5) = 10, and a cap of
            // 8 then gives 8.
            if (_builderData.quantityPreCapModifier > 0f)
            {
                preCapModifier = _builderData.quantityPreCapModifier;
            }

            quantity = Mathf.FloorToInt(preCapModifier * quantity);

            // If the cap expression yields no value, the cap falls back to 1.
            int cap = _builderData.capValueExpression.EvaluateOrDefault(1);
            quantity = Mathf.Min(cap, quantity);

            baseTask.Quantity = quantity;
        }

        return baseTask;
    }

    public static bool IsDataConfiguredForBuilderType(ProtoOrderTaskBuilder data)
    {
        return (!data.capValueExpression.IsNullOrEmpty());
    }
}
