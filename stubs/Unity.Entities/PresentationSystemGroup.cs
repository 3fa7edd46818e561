// Stand-in for Unity.Entities' PresentationSystemGroup: the systems that prepare what is drawn; updated each frame after SimulationSystemGroup.
namespace Unity.Entities
{
    public class PresentationSystemGroup : ComponentSystemGroup
    {
    }
}
