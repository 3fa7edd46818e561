// Stand-in for Unity.Entities' SimulationSystemGroup: the group of the systems that name none; updated each frame before PresentationSystemGroup.
namespace Unity.Entities
{
    public class SimulationSystemGroup : ComponentSystemGroup
    {
    }
}
