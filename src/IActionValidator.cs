/// <summary>
/// Validator contract: assert a condition with a message, and check a proto id against a type.
/// </summary>
public interface IActionValidator
{
	void AssertMsg(bool assertion, string message);
	bool IsProtoId(string protoId, System.Type type);
}
