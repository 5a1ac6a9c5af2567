/*
 * Runs a Lua script attached to a scene object inside its own environment table. Inspector-listed
 * objects, sounds and materials are exposed under their entry names, and the component itself as
 * self. Awake builds the environment, runs the script once, then copies its lifecycle and click
 * functions into delegate fields that Unity callbacks and the public click methods invoke. A
 * function the script omits stays null and its call is skipped. All instances share one Lua
 * environment and one static tick timestamp.
 */
using System;
using UnityEngine;
using XLua;
namespace LuaTest
{
	[LuaCallCSharp(GenFlag.No)]
	public class LuaBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Objects, sounds and materials share one namespace and are set in that order, so a later
		/// entry with a duplicate name replaces an earlier one, even self.
		/// </summary>
		public AllGameObject[] allGameObject;

		public ModelAudioClip[] modelAudioClip;

		public ModelMaterial[] modelMaterial;

		[Header("1.如果用到点击功能挂载到带Button组件的物体下.")]
		[Header("2.ButtonName是用来填写模型对应按钮的文字显示什么.")]
		[Header("3.ModelConfig用来存储模型初始信息,挂载模型上面必须点个+号,其余不要修改.")]
		[Header("3.LuaBehaviourName用来指定当前this在字典中的key,用到就填.")]
		[Header("这是要执行的lua脚本👇↓")]
		public TextAsset luaScript;

		public string LuaBehaviourName;

		internal static float lastGCTime;

		internal const float GCInterval = 1f;

		public Action luaStart;

		public Action luaOnDestroy;

		public Action luaOnEnable;

		public Action luaOnDisable;

		public Action luaAwake;

		public Action OnClick1;

		public Action OnClick2;

		public Action OnClick3;

		public Action OnClick4;

		public Action OnClick5;

		public Action OnClick6;

		public Action OnClick7;

		public Action OnClick8;

		public Action OnClick9;

		private LuaTable scriptEnv;

		private void Awake()
		{
			// With no script assigned the component stays inert: no environment, no registration,
			// and every callback finds null delegates.
			if (this.luaScript != null)
			{
				this.scriptEnv = LuaObject.luaEnv.NewTable();
				LuaTable metaTable = LuaObject.luaEnv.NewTable();
				// Unknown names fall through to Lua globals, while the script's own top-level
				// assignments stay in scriptEnv, so scripts on different objects keep separate
				// functions.
				metaTable.Set<string, LuaTable>("__index", LuaObject.luaEnv.Global);
				this.scriptEnv.SetMetaTable(metaTable);
				metaTable.Dispose();
				this.scriptEnv.Set<string, LuaBehaviour>("self", this);
				foreach (AllGameObject gameObjectEntry in this.allGameObject)
				{
					this.scriptEnv.Set<string, GameObject>(gameObjectEntry.name, gameObjectEntry.gObject);
				}
				foreach (ModelAudioClip clipEntry in this.modelAudioClip)
				{
					this.scriptEnv.Set<string, AudioClip>(clipEntry.name, clipEntry.audioClip);
				}
				foreach (ModelMaterial materialEntry in this.modelMaterial)
				{
					this.scriptEnv.Set<string, Material>(materialEntry.name, materialEntry.material);
				}
				// Runs after the names are set so top-level script code can use them, and before
				// the lookups below, which read the functions it defines.
				LuaObject.luaEnv.DoString(this.luaScript.text, "LuaBehaviour", this.scriptEnv);
				this.scriptEnv.Get<string, Action>("awake", out this.luaAwake);
				this.scriptEnv.Get<string, Action>("start", out this.luaStart);
				this.scriptEnv.Get<string, Action>("ondestroy", out this.luaOnDestroy);
				this.scriptEnv.Get<string, Action>("onenable", out this.luaOnEnable);
				this.scriptEnv.Get<string, Action>("ondisable", out this.luaOnDisable);
				this.scriptEnv.Get<string, Action>("luaOnClick1", out this.OnClick1);
				this.scriptEnv.Get<string, Action>("luaOnClick2", out this.OnClick2);
				this.scriptEnv.Get<string, Action>("luaOnClick3", out this.OnClick3);
				this.scriptEnv.Get<string, Action>("luaOnClick4", out this.OnClick4);
				this.scriptEnv.Get<string, Action>("luaOnClick5", out this.OnClick5);
				this.scriptEnv.Get<string, Action>("luaOnClick6", out this.OnClick6);
				this.scriptEnv.Get<string, Action>("luaOnClick7", out this.OnClick7);
				this.scriptEnv.Get<string, Action>("luaOnClick8", out this.OnClick8);
				this.scriptEnv.Get<string, Action>("luaOnClick9", out this.OnClick9);
				// The first instance with a given name is registered; an empty name or a duplicate
				// is not.
				if (this.LuaBehaviourName != "" && !Manage.ManageLuaBehaviour.dic.ContainsKey(this.LuaBehaviourName))
				{
					Manage.ManageLuaBehaviour.dic.Add(this.LuaBehaviourName, this);
				}
				// Called last, so the script's awake runs with every function bound and this
				// instance already registered.
				this.luaAwake?.Invoke();
			}
		}

		private void OnEnable()
		{
			if (this.luaScript != null)
			{
				this.luaOnEnable?.Invoke();
			}
		}

		private void OnDisable()
		{
			if (this.luaScript != null)
			{
				this.luaOnDisable?.Invoke();
			}
		}

		private void Start()
		{
			if (this.luaScript != null)
			{
				this.luaStart?.Invoke();
			}
		}

		/// <summary>
		/// Public so a Button's click event can be wired to it; it does nothing when the script
		/// lacks luaOnClick1, and the other eight follow suit.
		/// </summary>
		public void StartOnClick1()
		{
			this.OnClick1?.Invoke();
		}

		public void StartOnClick2()
		{
			this.OnClick2?.Invoke();
		}

		public void StartOnClick3()
		{
			this.OnClick3?.Invoke();
		}

		public void StartOnClick4()
		{
			this.OnClick4?.Invoke();
		}

		public void StartOnClick5()
		{
			this.OnClick5?.Invoke();
		}

		public void StartOnClick6()
		{
			this.OnClick6?.Invoke();
		}

		public void StartOnClick7()
		{
			this.OnClick7?.Invoke();
		}

		public void StartOnClick8()
		{
			this.OnClick8?.Invoke();
		}

		public void StartOnClick9()
		{
			this.OnClick9?.Invoke();
		}

		private void Update()
		{
			// With the last tick at 3.5 and time at 4.6, 1.1 > 1, so it ticks and stores 4.6; the
			// next tick needs time past 5.6.
			if (Time.time - LuaBehaviour.lastGCTime > LuaBehaviour.GCInterval)
			{
				LuaObject.luaEnv.Tick();
				LuaBehaviour.lastGCTime = Time.time;
			}
		}

		private void OnDestroy()
		{
			// Invoked before the environment is disposed so ondestroy can still reach its
			// variables.
			this.luaOnDestroy?.Invoke();
			if (this.scriptEnv != null)
			{
				this.scriptEnv.Dispose();
			}
			// A registered instance leaves the dictionary, so the next one with its name registers.
			LuaBehaviour registered;
			if (this.LuaBehaviourName != "" && Manage.ManageLuaBehaviour.dic.TryGetValue(this.LuaBehaviourName, out registered) && registered == this)
			{
				Manage.ManageLuaBehaviour.dic.Remove(this.LuaBehaviourName);
			}
		}
	}
}
