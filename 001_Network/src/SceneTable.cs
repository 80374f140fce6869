/*
 * Base for tables that live in an additively loaded scene. It exposes the serialized model root
 * and keeps the scene name, and when destroyed it runs base cleanup and then unloads that scene.
 * Subclasses load through the Init coroutine, which reports progress.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class SceneTable : Table
{
	public Transform ModelsRoot
	{
		get
		{
			return m_3DObjectsRoot;
		}
	}

	protected string SceneFileName
	{
		get
		{
			return m_SceneFileName;
		}
		set
		{
			m_SceneFileName = value;
		}
	}

	[SerializeField]
	private Transform m_3DObjectsRoot;
	
	private string m_SceneFileName;

	protected override void DoDestroy()
	{
		base.DoDestroy();
		// Unloads by the stored name, so subclasses must set SceneFileName before destruction.
		SceneManager.UnloadScene(m_SceneFileName);
	}

	public abstract IEnumerator Init(Session _Info, string _SceneFileName, Action<float> _LoadProgressUpdate);
}
