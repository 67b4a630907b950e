// Stand-in for Unity's player loop: lifecycle messages, coroutines, Invoke, deferred Destroy, scene loads and
// 2D triggers, stepped in simulated time. PlayerLoop is the host's part (the player and the tests drive it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		public static float frameTime = 1f / 30f;

		public static void Step(float deltaTime)
		{
			if (SceneManager.pendingScene != null) SceneManager.LoadPending();
			Time.frameCount++;
			Time.unscaledDeltaTime = deltaTime;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.unscaledTime += deltaTime;
			Time.time += Time.deltaTime;
			Engine.RunStarts();
			// Physics2D.Simulate runs once per frame with the scaled frame delta in this stub,
			// unlike Unity, which steps 2D physics in fixed timesteps of Time.fixedDeltaTime, zero
			// or several times per frame.
			Physics2D.Simulate(Time.deltaTime);
			Engine.RunUpdates(false);
			Engine.RunCoroutines();
			Engine.RunInvokes();
			Engine.RunUpdates(true);
			Engine.RunDestroys();
		}

		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds - 1e-4f; t += frameTime) Step(frameTime);
		}

		public static bool RunUntil(Func<bool> done, float maxSeconds)
		{
			for (float t = 0; !done(); t += frameTime)
			{
				if (t >= maxSeconds) return false;
				Step(frameTime);
			}
			return true;
		}

		public static void RunRealTime()
		{
			Stopwatch clock = Stopwatch.StartNew();
			double next = 0;
			while (!Application.quitRequested)
			{
				// Each frame advances simulated time by exactly frameTime, however long the frame
				// really took; Unity's deltaTime follows the real elapsed time.
				Step(frameTime);
				next += frameTime;
				double wait = next - clock.Elapsed.TotalSeconds;
				if (wait > 0) Thread.Sleep((int)(wait * 1000));
			}
		}

		public static void Reset()
		{
			foreach (GameObject go in Engine.gameObjects.Where(g => g.transform.parent == null).ToArray()) Engine.DestroyNow(go);
			Engine.gameObjects.Clear();
			Engine.behaviours.Clear();
			Engine.pendingStart.Clear();
			Engine.coroutines.Clear();
			Engine.invokes.Clear();
			Engine.destroyQueue.Clear();
			Physics2D.Clear();
			SceneManager.Clear();
			Resources.Clear();
			PlayerPrefs.Clear();
			Time.Clear();
			Input.mousePosition = Vector3.zero;
			Application.quitRequested = false;
		}
	}

	internal static class Engine
	{
		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

		internal class PendingInvoke { internal MonoBehaviour owner; internal string method; internal float time; }

		internal static IEnumerable<GameObject> Walk(GameObject root, bool includeInactive)
		{
			yield return root;
			foreach (Transform child in root.tr.children.ToArray())
				if (includeInactive || child.go.activeSelfValue)
					foreach (GameObject g in Walk(child.go, includeInactive)) yield return g;
		}

		internal static MethodInfo FindMessage(Type type, string name, params Type[] args)
		{
			string key = type.FullName + "." + name + args.Length;
			MethodInfo found;
			if (messages.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
				if (found != null) break;
			}
			messages[key] = found;
			return found;
		}

		internal static void Send(MonoBehaviour mb, string name) { Send(mb, name, null, null); }
		internal static void Send(MonoBehaviour mb, string name, Type argType, object arg)
		{
			MethodInfo m = argType == null ? FindMessage(mb.GetType(), name) : FindMessage(mb.GetType(), name, argType);
			if (m == null) return;
			object result = null;
			try { result = m.Invoke(mb, argType == null ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			// Any message whose method returns IEnumerator is started as a coroutine here, Awake
			// and OnEnable included, while Unity runs only some messages, such as Start, as
			// coroutines.
			if (result is IEnumerator routine && mb.go.activeInHierarchy) StartRoutine(mb, routine);
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static Component CreateComponent(GameObject go, Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (go.GetComponent(req.m_Type0) == null) CreateComponent(go, req.m_Type0);
			if (typeof(Transform).IsAssignableFrom(type)) return go.tr;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = go;
			Serialization.ApplyDefaults(c);
			go.components.Add(c);
			if (!go.isAsset) Register(c);
			return c;
		}

		internal static void Register(Component c)
		{
			if (c is MonoBehaviour mb) behaviours.Add(mb);
			if (c is Collider2D col) Physics2D.colliders.Add(col);
			if (c is Rigidbody2D rb) Physics2D.bodies.Add(rb);
		}

		// Awake and OnEnable, object by object in hierarchy order, for everything that just became active.
		internal static void Activate(GameObject root)
		{
			foreach (GameObject g in Walk(root, false).ToList())
			{
				foreach (Component c in g.components.ToArray())
				{
					if (!g.activeInHierarchy) break;
					if (c.destroyed) continue;
					if (!(c is MonoBehaviour mb))
					{
						if (!c.activeCalled) c.OnActivated();
						c.activeCalled = true;
						continue;
					}
					if (!mb.awoken)
					{
						mb.awoken = true;
						pendingStart.Add(mb);
						Send(mb, "Awake");
					}
					if (mb.enabled && !mb.enabledCalled && g.activeInHierarchy && !mb.destroyed)
					{
						mb.enabledCalled = true;
						Send(mb, "OnEnable");
					}
				}
			}
		}

		internal static void Deactivate(GameObject root)
		{
			foreach (GameObject g in Walk(root, false).ToList())
				foreach (Component c in g.components.ToArray())
				{
					if (c is MonoBehaviour mb)
					{
						mb.StopAllCoroutines();
						DisableBehaviour(mb);
					}
					else if (c.activeCalled)
					{
						c.activeCalled = false;
						c.OnDeactivated();
					}
				}
		}

		internal static void DisableBehaviour(MonoBehaviour mb)
		{
			if (!mb.enabledCalled) return;
			mb.enabledCalled = false;
			Send(mb, "OnDisable");
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				if (go.activeInHierarchy) Deactivate(go);
				foreach (GameObject g in Walk(go, true).ToList())
				{
					foreach (Component c in g.components)
					{
						if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
						Unregister(c);
					}
					g.destroyed = true;
					gameObjects.Remove(g);
				}
				if (go.tr.parentTr != null) go.tr.parentTr.children.Remove(go.tr);
				return;
			}
			Component comp = o as Component;
			if (comp != null && !(comp is Transform))
			{
				// A MonoBehaviour destroyed on its own gets OnDisable here but no OnDestroy,
				// unlike Unity, which also sends OnDestroy to a destroyed behaviour that had
				// awoken.
				if (comp is MonoBehaviour mb)
				{
					mb.StopAllCoroutines();
					DisableBehaviour(mb);
				}
				else comp.OnDeactivated();
				Unregister(comp);
				comp.go.components.Remove(comp);
				return;
			}
			o.destroyed = true;
		}

		static void Unregister(Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour mb)
			{
				behaviours.Remove(mb);
				pendingStart.Remove(mb);
				mb.StopAllCoroutines();
			}
		}

		internal static void RunStarts()
		{
			bool progress = true;
			while (progress)
			{
				progress = false;
				foreach (MonoBehaviour mb in pendingStart.ToArray())
				{
					if (mb.destroyed) { pendingStart.Remove(mb); continue; }
					if (!mb.enabled || !mb.go.activeInHierarchy) continue;
					pendingStart.Remove(mb);
					mb.started = true;
					progress = true;
					Send(mb, "Start");
				}
			}
		}

		internal static void RunUpdates(bool late)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.started || mb.destroyed || !mb.enabled || !mb.go.activeInHierarchy) continue;
				Action call = late ? mb.lateUpdateCall : mb.updateCall;
				if (call == null)
				{
					MethodInfo m = FindMessage(mb.GetType(), late ? "LateUpdate" : "Update");
					call = m == null ? () => { } : (Action)Delegate.CreateDelegate(typeof(Action), mb, m);
					if (late) mb.lateUpdateCall = call; else mb.updateCall = call;
				}
				Guard(call);
			}
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			owner.routines.Add(co);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			co.waitUntil = -1;
			co.waitingFor = null;
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					moved = false;
					co.stack.Clear();
				}
				if (!moved)
				{
					if (co.stack.Count > 0) co.stack.Pop();
					if (co.stack.Count == 0) Finish(co);
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				if (y is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
				else if (y is Coroutine other && !other.done) co.waitingFor = other;
				else co.readyFrame = Time.frameCount + 1;
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			co.owner.routines.Remove(co);
		}

		internal static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.waitingFor != null ? !co.waitingFor.done : co.waitUntil >= 0 ? Time.time < co.waitUntil : Time.frameCount < co.readyFrame) continue;
				Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void RunInvokes()
		{
			foreach (PendingInvoke inv in invokes.Where(i => i.time <= Time.time).ToArray())
			{
				invokes.Remove(inv);
				if (!inv.owner.destroyed) Send(inv.owner, inv.method);
			}
		}

		internal static void RunDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
		}
	}
}
