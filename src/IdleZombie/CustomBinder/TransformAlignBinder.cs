/*
 * Binds a data path to FillAmount, and each value set moves this object along the straight line
 * from start to end. Start registers the binding with a data context found for this transform, and
 * OnDestroy removes it again. With an empty path, nothing is bound and the object stays where it
 * was placed.
 */
using System.Collections.Generic;
using Dravetix.DataBinding;
using UnityEngine;

namespace IdleZombie.CustomBinder
{
    [AddComponentMenu("Dravetix/DataBinding/Binder/UI/Transform Align Binder")]
    [Binder]
    public class TransformAlignBinder : MonoBehaviour
    {
        /// <summary>
        /// 绑定数据路径的root
        /// [Optional]
        /// </summary>

        public string path;
        
        public Transform start;

        public Transform end;

        
        /// <summary>
        /// 填充值
        /// </summary>
        private float fillAmount;
        
        private float width;
        
        private float height;

        /// <summary>
        /// Vector3.Lerp clamps to 0..1, so 0.5 puts the object midway between start and end, and
        /// 1.5 leaves it at end.
        /// </summary>
        public float FillAmount
        {
            get => fillAmount;
            set
            {
                fillAmount = value;
                transform.position = Vector3.Lerp(start.position, end.position, fillAmount);
            }
        }
        
        
        List<IBinding> bindingList;

        IDataContext dataContext;
        // Start is called before the first frame update
        void Start()
        {
            // Sets the backing field only, so the object is not moved until a value arrives
            // through the setter.
            fillAmount = 0.01f;
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            
            // The binding list must exist before it is handed to the data context below.
            CreatBinding();
            dataContext = BindingUtility.FindDataContext(transform);
            if (dataContext == null)
            {
                Debug.LogError("Failed to find DataContext");
                return;
            }
            dataContext.AddBinding(bindingList);
        }

        private void OnDestroy()
        {
            if (dataContext != null)
            {
                // Only runs if Start found a context, so a missing context or an empty path skips
                // removal.
                dataContext.RemoveBinding(bindingList);
            }
        }

        private void CreatBinding()
        {
            bindingList = new List<IBinding>();
            // The target member is named by the string "FillAmount", which must match the property
            // above.
            Binding binding = new Binding(path,this,"FillAmount");
            bindingList.Add(binding);
        }
    }
}
