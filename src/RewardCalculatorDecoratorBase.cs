/// <summary>
/// Base for reward calculators that wrap another calculator and build on the reward list it
/// returns.
/// </summary>
public abstract class RewardCalculatorDecoratorBase : AbstractRewardCalculator
{
    protected readonly AbstractRewardCalculator _tailCalculator;

    public RewardCalculatorDecoratorBase(ProtoOrderRewardCalculator calculatorData, AbstractRewardCalculator tailCalculator) :
        base(calculatorData)
    {
        _tailCalculator = tailCalculator;
    }
}
