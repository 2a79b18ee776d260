public class RandomWeightedTaskBuilder {}
