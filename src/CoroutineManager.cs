using UnityEngine;
using System;
using System.Collections;

//Runs a timed process for another object: its start state, its coroutine, then its end state.
//The end state comes when the coroutine is over, or at the latest after duration (unscaled) seconds,
//so that a process whose coroutine was cut short still ends.
public class CoroutineManager : MonoBehaviour {

	static CoroutineManager curInstance;

	static CoroutineManager CurInstance {
		get {
			if(curInstance == null){
				curInstance = new GameObject("CoroutineManager").AddComponent<CoroutineManager>();
			}
			return curInstance;
		}
	}

	public static void AddNewCoroutine(Func<Coroutine> starter, Action startState, Action endState, float duration){
		CoroutineManager manager = CurInstance;
		startState();
		Coroutine process = null;
		try {
			process = starter();
		} catch(Exception e) {
			Debug.LogError(e);
		}
		manager.StartCoroutine(manager.run_process(process, endState, duration));
	}

	IEnumerator run_process(Coroutine process, Action endState, float duration){
		bool processEnded = false;
		StartCoroutine(wait_for_process(process, () => processEnded = true));

		float endTime = Time.unscaledTime + duration;
		while(!processEnded && Time.unscaledTime < endTime){
			yield return null;
		}

		endState();
	}

	IEnumerator wait_for_process(Coroutine process, Action onEnd){
		yield return process;
		onEnd();
	}
}
