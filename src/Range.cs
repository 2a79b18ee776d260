public class Range<T> {}
