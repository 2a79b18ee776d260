public class OrderTask {}
