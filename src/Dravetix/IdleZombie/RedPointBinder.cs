/*
 * Shows or hides GameObjects and a count from a bound red point bit mask. Start gives each
 * distinct target and inverse target a bit index, then binds path to RedPointValue. Each set sums
 * the counts of the accepted types present in the mask and switches the targets.
 */
using System.Collections.Generic;
using Dravetix.DataBinding;
using UnityEngine;
using UnityEngine.UI;

namespace Dravetix.IdleZombie
{
	[AddComponentMenu("Dravetix/DataBinding/Binder/Red Point Binder")]
	[Binder]
	public class RedPointBinder : MonoBehaviour
	{
		public string path;
		public bool inverse;
		public RedPointType[] acceptRedPoint;
		public GameObject[] targets;
		public GameObject[] inverseTargets;

		public Text numberText;

		Dictionary<GameObject, int> targetDictionary;

		private BitArraySlim state;

		private IBinding binding;

		private IDataContext dataContext;

		private long? redPointValue;

		public long RedPointValue
		{
			set
			{
				bool active = false;
				int totalNum = 0;
				var vm = ViewModelManager.Instance.GetViewModel<RedPointViewModel>();
				for (int i = 0; i < acceptRedPoint.Length; ++i)
				{
					// A type counts only when all its bits are in value. For example, value 6
					// accepts a type of 2 but not one of 8.
					if ((value & (long)acceptRedPoint[i]) == (long)acceptRedPoint[i])
					{
						totalNum += vm.GetRedPointNumber(acceptRedPoint[i]);
						active = true;
					}
				}
				// The count text is refreshed on every set, but visibility only changes when the
				// mask differs from the last one applied.
				numberText.text = totalNum.ToString();
				if (redPointValue == value) return;
				// With no accepted type present, active stays false, so the targets show only when
				// inverse is set.
				var show = inverse ? !active : active;
				// Every object starts off and only those in the chosen list turn on. An object
				// listed in both arrays shares one index, so it is on either way.
				state.SetAll(false);
				if (show)
				{
					foreach (var gameObject in targets)
					{
						state[targetDictionary[gameObject]] = true;
					}
				}
				else
				{
					foreach (var gameObject in inverseTargets)
					{
						state[targetDictionary[gameObject]] = true;
					}
				}

				// Each distinct object gets exactly one SetGameObjectActive call per change.
				foreach (var kv in targetDictionary)
				{
					BindingUtility.SetGameObjectActive(kv.Key, state[kv.Value]);
				}

				redPointValue = value;
			}
		}

		private void Start()
		{
			int index = 0;
			targetDictionary = new Dictionary<GameObject, int>();
			foreach (var target in targets)
			{
				if (!targetDictionary.ContainsKey(target))
				{
					targetDictionary.Add(target, index++);
				}
			}

			foreach (var target in inverseTargets)
			{
				if (!targetDictionary.ContainsKey(target))
				{
					targetDictionary.Add(target, index++);
				}
			}
			// One bit per distinct object, because duplicates in the arrays are skipped when
			// indexing.
			state = new BitArraySlim(index);
			CreateBinding();
		}

		private void OnDestroy()
		{
			BindingUtility.RemoveBinding(binding, dataContext);
		}

		void CreateBinding()
		{
			binding = new Binding(path, this, "RedPointValue");
			BindingUtility.AddBinding(binding, transform, out dataContext);
		}

		public void UpdateTarget()
		{
			if (binding == null) return;
			(binding as Binding).UpdateTarget();
		}

		public void ResetValue()
		{
			// Clearing the cache makes the next set reapply visibility even when the mask is
			// unchanged.
			redPointValue = null;
		}
	}
}
