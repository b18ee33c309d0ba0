/// <summary>
/// Console controller type that keeps ArduboyController's behaviour with no changes.
/// </summary>
public class ArduboyConntroller4Seldador : ArduboyController
{
}
