/// <summary>
/// Console controller type that inherits ArduboyController's behaviour unchanged.
/// </summary>
public class ArduboyConntroller4Elnoren : ArduboyController
{
}
