// Stand-in for UnityEngine's KeyCode: the keys the code asks about.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        D = 100
    }
}
