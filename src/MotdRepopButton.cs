public class MotdRepopButton {}
