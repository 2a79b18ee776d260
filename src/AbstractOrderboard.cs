public class AbstractOrderboard {}
