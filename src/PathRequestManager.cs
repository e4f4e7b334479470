/*
 * Runs path searches one at a time. RequestPath queues a start, an end and a callback on the
 * single scene instance. TryProcessNext hands the oldest request to the Pathfinding component on
 * the same object. FinishedProcessingPath passes the result to that request's callback and then
 * starts the next request. Awake must run before any RequestPath, because requests go through the
 * static instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class PathRequestManager : MonoBehaviour {
	Queue<PathRequest> pathRequestQueue = new Queue<PathRequest> ();
	PathRequest currentPathRequest;

	static PathRequestManager instance;
	Pathfinding pathfinding;
	/// <summary>
	/// True from the moment a request goes to Pathfinding until FinishedProcessingPath is called;
	/// while it is true, new requests wait in the queue.
	/// </summary>
	bool isProcessingPath;

	void Awake() {
		instance = this;
		pathfinding = GetComponent<Pathfinding> ();
	}

	public static void RequestPath(Vector2 pathStart, Vector2 pathEnd, Action<Vector2[], bool> callback) {
		// Pass the path request to the queue
		PathRequest newRequest = new PathRequest (pathStart, pathEnd, callback);
		instance.pathRequestQueue.Enqueue (newRequest);
		instance.TryProcessNext ();
	}

	void TryProcessNext() {
		if (!isProcessingPath && pathRequestQueue.Count > 0) {
			currentPathRequest = pathRequestQueue.Dequeue ();
			isProcessingPath = true;
			pathfinding.StartFindPath (currentPathRequest.pathStart, currentPathRequest.pathEnd);
		}
	}

	public void FinishedProcessingPath(Vector2[] path, bool success) {
		// The callback runs while the busy flag is still set, so a request made inside the
		// callback is only queued; the TryProcessNext call below then starts it.
		currentPathRequest.callback (path, success);
		isProcessingPath = false;
		TryProcessNext ();
	}

	struct PathRequest {
		public Vector2 pathStart;
		public Vector2 pathEnd;
		public Action<Vector2[], bool> callback;

		public PathRequest(Vector2 _start, Vector2 _end, Action<Vector2[], bool> _callback) {
			pathStart = _start;
			pathEnd = _end;
			callback = _callback;
		}
	}
}
