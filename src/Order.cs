public class Order {}
