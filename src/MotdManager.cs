public class MotdManager {}
