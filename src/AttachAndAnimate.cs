public class AttachAndAnimate {}
