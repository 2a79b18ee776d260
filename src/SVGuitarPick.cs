public class SVGuitarPick {}
