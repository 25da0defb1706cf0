using UnityEngine;

/// <summary>
/// Batches the map's blocks for drawing once play starts.
/// </summary>
public class Batcher : MonoBehaviour {
	public static void Batch (bool on) {
		if(!on) return;
		foreach(Block b in Block.list) StaticBatchingUtility.Combine(b.gameObject);
	}
}
