public class DynamicQuestHelpers {}
