/// <summary>
/// Empty class whose only member is a parameterless constructor, holding no state or behaviour.
/// </summary>
public class GAIHandler {
    public GAIHandler() { }
}
