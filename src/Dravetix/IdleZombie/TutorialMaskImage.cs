using UnityEngine;
using UnityEngine.UI;

namespace Dravetix.IdleZombie
{
public class TutorialMaskImage : Image {

    /// <summary>
    /// Clears the shared mesh and builds no vertices, so nothing is drawn while the Image still
    /// takes raycasts by its rect.
    /// </summary>
    protected override void OnPopulateMesh( VertexHelper toFill )
    {
        toFill.Clear();
    }
}
}
