// Stand-in for Unity.GPUAnimation's ConvertToGPUCharacter: on a character prefab, conversion gives its entity the baked clips as a GPUAnimationState (clip 0, time 0).
using Unity.Entities;
using UnityEngine;

namespace Unity.GPUAnimation
{
    public class ConvertToGPUCharacter : MonoBehaviour, IConvertGameObjectToEntity
    {
        /// <summary>The baked clips, in the order of the clip indices the game plays.</summary>
        public AnimationClipData[] clips;

        public void Convert(Entity entity, EntityManager dstManager, GameObjectConversionSystem conversionSystem)
        {
            AnimationClipData[] baked = clips == null ? new AnimationClipData[0] : (AnimationClipData[])clips.Clone();
            BakedAnimationClipSet clipSet = new BakedAnimationClipSet { Clips = new BlobArray<AnimationClipData>(baked) };
            dstManager.AddComponentData(entity, new GPUAnimationState { AnimationClipSet = new BlobAssetReference<BakedAnimationClipSet>(clipSet) });
        }
    }
}
