public class WholesaleOrderboard {}
