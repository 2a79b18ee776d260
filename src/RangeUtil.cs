public class RangeUtil {}
