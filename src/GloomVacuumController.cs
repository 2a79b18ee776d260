public class GloomVacuumController {}
