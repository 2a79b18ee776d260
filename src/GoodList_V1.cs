public class GoodList_V1 {}
