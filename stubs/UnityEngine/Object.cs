// A plain stand-in for the Unity engine's scripting API: the object model (Object, GameObject,
// Component, Behaviour, MonoBehaviour), with "destroyed equals null", deferred Destroy, Instantiate,
// component look-ups and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool bDestroyed;
		private string szName = "";

		public virtual string name { get { return szName; } set { szName = value; } }

		internal static bool IsNull(Object oObject)
		{
			return (object)oObject == null || oObject.bDestroyed;
		}

		public static bool operator ==(Object oA, Object oB)
		{
			if (IsNull(oA) || IsNull(oB))
			{
				return IsNull(oA) && IsNull(oB);
			}
			return ReferenceEquals(oA, oB);
		}

		public static bool operator !=(Object oA, Object oB)
		{
			return !(oA == oB);
		}

		public static implicit operator bool(Object oObject)
		{
			return !IsNull(oObject);
		}

		public static void Destroy(Object obj)
		{
			if (!IsNull(obj))
			{
				Runtime.lPendingDestroy.Add(obj);
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject goTarget = target as GameObject ?? (target as Component)?.gameObject;
			if ((object)goTarget != null)
			{
				goTarget.bKeep = true;
			}
		}

		public static Object Instantiate(Object original)
		{
			// Unity can clone any Object, such as a ScriptableObject, but this stub takes only a
			// GameObject or a Component and throws InvalidCastException for anything else.
			GameObject goSource = original as GameObject ?? ((Component)original).gameObject;
			return Instantiate(original, goSource.transform.position, goSource.transform.rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject goSource = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> dMap = new Dictionary<Object, Object>();
			GameObject goClone = GameObject.CloneTree(goSource, dMap);
			goClone.name = goSource.name + "(Clone)";
			goClone.transform.localPosition = position;
			goClone.transform.rotation = rotation;
			foreach (Object oCopy in dMap.Values)
			{
				if (oCopy is MonoBehaviour)
				{
					RemapFields(oCopy, dMap);
				}
			}
			if (!Runtime.bBuilding)
			{
				Runtime.WakeUp(goClone.InTree<MonoBehaviour>(true));
			}
			return dMap[original];
		}

		// Points the script's fields (and arrays) that refer into the cloned hierarchy at the copies.
		private static void RemapFields(Object oCopy, Dictionary<Object, Object> dMap)
		{
			for (Type tType = oCopy.GetType(); tType != null && tType.Assembly != typeof(Object).Assembly; tType = tType.BaseType)
			{
				foreach (FieldInfo fiField in tType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object oValue = fiField.GetValue(oCopy);
					Object oMapped;
					if (oValue is Object && dMap.TryGetValue((Object)oValue, out oMapped))
					{
						fiField.SetValue(oCopy, oMapped);
					}
					else if (oValue is Object[] && typeof(Object).IsAssignableFrom(fiField.FieldType.GetElementType()))
					{
						Array aValues = (Array)((Array)oValue).Clone();
						for (int i = 0; i < aValues.Length; ++i)
						{
							Object oItem = (Object)aValues.GetValue(i);
							if ((object)oItem != null && dMap.TryGetValue(oItem, out oMapped))
							{
								aValues.SetValue(oMapped, i);
							}
						}
						fiField.SetValue(oCopy, aValues);
					}
				}
			}
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> lComponents = new List<Component>();
		internal bool bActive = true;
		internal bool bPrefab;
		internal bool bKeep;
		private Transform tTransform;
		private string szTag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			tTransform = new Transform();
			Attach(tTransform);
			Runtime.lObjects.Add(this);
		}

		/// <summary>
		/// Host side: an object kept out of the scene, with everything parented under it; an
		/// Instantiate of it gives a scene object.
		/// </summary>
		public static GameObject CreatePrefab(string name)
		{
			GameObject goPrefab = new GameObject(name);
			goPrefab.bPrefab = true;
			return goPrefab;
		}

		public Transform transform { get { return tTransform; } }
		/// <summary>
		/// Any string is accepted here, whereas Unity throws when the tag is not defined in its tag
		/// list.
		/// </summary>
		public string tag { get { return szTag; } set { szTag = value; } }
		public bool active { get { return bActive; } set { SetActive(value); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		internal GameObject Root
		{
			get
			{
				Transform tRoot = tTransform;
				while ((object)tRoot.tParent != null)
				{
					tRoot = tRoot.tParent;
				}
				return tRoot.gameObject;
			}
		}

		internal bool InScene { get { return !bDestroyed && !Root.bPrefab; } }

		internal bool ActiveInHierarchy
		{
			get
			{
				for (Transform tNode = tTransform; (object)tNode != null; tNode = tNode.tParent)
				{
					if (!tNode.gameObject.bActive)
					{
						return false;
					}
				}
				return true;
			}
		}

		internal bool Live { get { return InScene && ActiveInHierarchy; } }

		private void Attach(Component cComponent)
		{
			cComponent.goOwner = this;
			lComponents.Add(cComponent);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component cComponent = (Component)Activator.CreateInstance(componentType);
			Attach(cComponent);
			if (cComponent is MonoBehaviour && !Runtime.bBuilding && Live)
			{
				Runtime.WakeUp(new List<MonoBehaviour> { (MonoBehaviour)cComponent });
			}
			return cComponent;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component cComponent in lComponents)
			{
				if (type.IsInstanceOfType(cComponent))
				{
					return cComponent;
				}
			}
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			List<T> lFound = InTree<T>(true);
			return lFound.Count > 0 ? lFound[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return InTree<T>(true).ToArray();
		}

		// The components of this object and its children, optionally only those on active objects.
		internal List<T> InTree<T>(bool bActiveOnly) where T : Component
		{
			List<T> lFound = new List<T>();
			if (!bActiveOnly || ActiveInHierarchy)
			{
				Collect(this, bActiveOnly, lFound);
			}
			return lFound;
		}

		private static void Collect<T>(GameObject goNode, bool bActiveOnly, List<T> lFound) where T : Component
		{
			if (bActiveOnly && !goNode.bActive)
			{
				return;
			}
			lFound.AddRange(goNode.lComponents.OfType<T>());
			foreach (Transform tChild in goNode.tTransform.lChildren)
			{
				Collect(tChild.gameObject, bActiveOnly, lFound);
			}
		}

		private void SetActive(bool bValue)
		{
			if (bActive == bValue)
			{
				return;
			}
			List<MonoBehaviour> lScripts = InTree<MonoBehaviour>(false);
			List<bool> lWasLive = lScripts.ConvertAll(mbScript => mbScript.gameObject.Live);
			bActive = bValue;
			if (Runtime.bBuilding)
			{
				return;
			}
			List<MonoBehaviour> lWoken = new List<MonoBehaviour>();
			for (int i = 0; i < lScripts.Count; ++i)
			{
				bool bLive = lScripts[i].gameObject.Live;
				if (bLive && !lWasLive[i])
				{
					lWoken.Add(lScripts[i]);
				}
				else if (!bLive && lWasLive[i])
				{
					lScripts[i].NotifyDisabled();
				}
			}
			Runtime.WakeUp(lWoken);
		}

		public static GameObject Find(string name)
		{
			// Only an exact name match is found here; Unity's Find also accepts a path with
			// slashes through the hierarchy.
			return Runtime.lObjects.Find(goObject => goObject.name == name && goObject.Live);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] aFound = FindGameObjectsWithTag(tag);
			return aFound.Length > 0 ? aFound[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// An undefined tag gives an empty result in this stub, unlike Unity, which throws.
			return Runtime.lObjects.FindAll(goObject => goObject.szTag == tag && goObject.Live).ToArray();
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null);
		}

		public void SendMessage(string methodName, object value)
		{
			// A method that no script has is silently skipped here, whereas Unity's default option
			// logs an error when there is no receiver.
			if (Live)
			{
				foreach (Component cComponent in lComponents.ToArray())
				{
					if (cComponent is MonoBehaviour)
					{
						Runtime.Call((MonoBehaviour)cComponent, methodName, value);
					}
				}
			}
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			foreach (MonoBehaviour mbScript in InTree<MonoBehaviour>(true))
			{
				Runtime.Call(mbScript, methodName, parameter);
			}
		}

		// A copy of this object and its children, components copied field by field.
		internal static GameObject CloneTree(GameObject goSource, Dictionary<Object, Object> dMap)
		{
			GameObject goClone = new GameObject(goSource.name);
			goClone.bActive = goSource.bActive;
			goClone.szTag = goSource.szTag;
			dMap[goSource] = goClone;
			dMap[goSource.tTransform] = goClone.tTransform;
			goClone.tTransform.CopyLocal(goSource.tTransform);
			foreach (Component cComponent in goSource.lComponents)
			{
				if (cComponent is Transform)
				{
					continue;
				}
				Component cCopy = cComponent.CloneComponent();
				goClone.Attach(cCopy);
				dMap[cComponent] = cCopy;
			}
			foreach (Transform tChild in goSource.tTransform.lChildren)
			{
				GameObject goChild = CloneTree(tChild.gameObject, dMap);
				goChild.tTransform.tParent = goClone.tTransform;
				goClone.tTransform.lChildren.Add(goChild.tTransform);
			}
			return goClone;
		}

		// Removes the object and its children from the scene at once.
		internal void DestroyNow(bool bNotify)
		{
			foreach (Transform tChild in tTransform.lChildren.ToArray())
			{
				tChild.gameObject.DestroyNow(bNotify);
			}
			foreach (Component cComponent in lComponents.ToArray())
			{
				cComponent.DestroyNow(bNotify);
			}
			if ((object)tTransform.tParent != null)
			{
				tTransform.tParent.lChildren.Remove(tTransform);
			}
			bDestroyed = true;
			Runtime.lObjects.Remove(this);
		}
	}

	public class Component : Object
	{
		internal GameObject goOwner;

		public GameObject gameObject { get { return goOwner; } }
		public Transform transform { get { return (object)goOwner == null ? null : goOwner.transform; } }
		public string tag { get { return goOwner.tag; } set { goOwner.tag = value; } }

		public override string name
		{
			get { return (object)goOwner == null ? base.name : goOwner.name; }
			set
			{
				if ((object)goOwner == null)
				{
					base.name = value;
				}
				else
				{
					goOwner.name = value;
				}
			}
		}

		public Renderer renderer { get { return goOwner.renderer; } }
		public Collider collider { get { return goOwner.collider; } }
		public Animation animation { get { return goOwner.animation; } }
		public Camera camera { get { return goOwner.camera; } }

		public Component GetComponent(Type type)
		{
			return goOwner.GetComponent(type);
		}

		public T GetComponent<T>() where T : Component
		{
			return goOwner.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return goOwner.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return goOwner.GetComponentsInChildren<T>();
		}

		public void BroadcastMessage(string methodName)
		{
			goOwner.BroadcastMessage(methodName);
		}

		internal Component CloneComponent()
		{
			// MemberwiseClone copies every field, private and non-serialized ones too, and shares
			// any referenced lists or plain objects; Unity's Instantiate copies only serialized
			// fields and leaves the rest at their defaults.
			Component cCopy = (Component)MemberwiseClone();
			cCopy.ResetCopy();
			return cCopy;
		}

		// Moves the component on by one frame (animations, sounds, particles).
		internal virtual void Advance(float fDelta)
		{
		}

		// Gives a fresh copy its own mutable state (called after the field-by-field copy).
		internal virtual void ResetCopy()
		{
		}

		internal virtual void DestroyNow(bool bNotify)
		{
			bDestroyed = true;
			if ((object)goOwner != null)
			{
				goOwner.lComponents.Remove(this);
			}
		}
	}

	public class Behaviour : Component
	{
		private bool bEnabled = true;

		public bool enabled
		{
			get { return bEnabled; }
			set
			{
				if (bEnabled == value)
				{
					return;
				}
				bEnabled = value;
				EnabledChanged();
			}
		}

		internal virtual void EnabledChanged()
		{
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool bAwoken;
		internal bool bStarted;
		internal bool bNotified;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// Unity refuses to start a coroutine on an inactive object and logs an error; this
			// stub starts it and runs its first step anyway.
			return Runtime.StartCoroutine(this, routine);
		}

		public void Invoke(string methodName, float time)
		{
			Runtime.lInvokes.Add(new Runtime.InvokeTimer { mbTarget = this, szMethod = methodName, fDue = Time.time + time });
		}

		internal override void EnabledChanged()
		{
			if (!enabled)
			{
				NotifyDisabled();
			}
			else if (bAwoken && !bNotified && !Runtime.bBuilding && (object)goOwner != null && goOwner.Live)
			{
				bNotified = true;
				Runtime.Call(this, "OnEnable", null);
			}
		}

		internal void NotifyDisabled()
		{
			if (bNotified)
			{
				bNotified = false;
				Runtime.Call(this, "OnDisable", null);
			}
		}

		internal override void ResetCopy()
		{
			bAwoken = false;
			bStarted = false;
			bNotified = false;
		}

		internal override void DestroyNow(bool bNotify)
		{
			// Only OnDisable is sent here; Unity also calls OnDestroy on a destroyed script, which
			// this stub never does.
			if (bNotify)
			{
				NotifyDisabled();
			}
			base.DestroyNow(bNotify);
		}
	}
}
