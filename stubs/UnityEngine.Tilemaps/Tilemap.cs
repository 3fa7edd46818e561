// Stand-in for UnityEngine.Tilemaps' Tilemap: a grid of tiles in the engine; here it holds none (the game only keeps references to its tilemaps).
namespace UnityEngine.Tilemaps
{
    public class Tilemap : Behaviour
    {
    }
}
