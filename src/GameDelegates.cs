using LitJson;

/// <summary>
/// Answer of a device call, given the JSON the device sent back.
/// </summary>
public delegate void BFCallback(JsonData data);

public delegate void BuyAfterDo();

namespace Prironor.HTTP
{
    public delegate void RequestDelegate(int status, string msg);
}
