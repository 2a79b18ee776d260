public class AttachHero {}
