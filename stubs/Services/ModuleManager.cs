// Stands in for the SDK's ModuleManager (module-entry hook for analytics and ad placements): records the modules entered.
using System.Collections.Generic;
using UnityEngine;

public class ModuleManager : MonoBehaviour
{
	static ModuleManager s_instance;

	public static ModuleManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("[ModuleManager]");
				s_instance = go.AddComponent<ModuleManager>();
				DontDestroyOnLoad(go);
			}
			return s_instance;
		}
	}

	/// <summary>The modules entered, in order.</summary>
	public readonly List<string> enteredModules = new List<string>();

	public void EnterModule(string moduleName, bool flag = true)
	{
		enteredModules.Add(moduleName);
	}
}
