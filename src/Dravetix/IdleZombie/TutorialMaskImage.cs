using UnityEngine;
using UnityEngine.UI;

namespace Dravetix.IdleZombie
{
public class TutorialMaskImage : Image {

    /// <summary>
    /// Builds no vertices, so nothing is drawn while the Image still takes raycasts by its rect.
    /// </summary>
    protected override void OnPopulateMesh( VertexHelper toFill )
    {
    }
}
}
