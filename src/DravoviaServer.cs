using Core.Utils;
using Evrario;

/// <summary>
/// The game's own server client: the one Server singleton, reached by its game-side name.
/// </summary>
public class DravoviaServer : Server
{
    public static new DravoviaServer Instance
    {
        get { return MonoSingleton<Server>.GetTypedInstance<DravoviaServer>(); }
    }
}
