public class MotdMainDialog {}
