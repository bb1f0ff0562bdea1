/*
 * Plans a waypoint route for one object across the stage grid. SetDestination stores a destination
 * and replans only when the path is empty or the destination has moved to another tile.
 * SetCalcuratePath grows PathNodes from the current position: MakeBrenchNode slides along
 * corridors, and PathNode.Seek tests for a clear straight line to the destination. ASTAR keeps
 * every node and expands the one with the lowest travelled-plus-remaining score, while FASTFIND
 * greedily steps to the child nearest the destination. The target property hands out waypoints and
 * consumes each one as it is reached.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pathfind : MonoBehaviour {

	public const bool bNavAgent = false;

	public enum PathfindType {
		ASTAR,
		FASTFIND,
	}

	public PathfindType pathfindtype;
	public bool bPause;
	public float speed;
	/// <summary>
	/// Half-width used by Seek to offset its two rays; SetDestination overwrites it.
	/// </summary>
	float size = 0.15f;

	/// <summary>
	/// A waypoint within this XZ distance counts as reached.
	/// </summary>
	const float IGNORE_DISTANCE = 0.24f;
	List<Vector3> path = new List<Vector3>();
	public Vector3 destinationVector;
	Vector3 preDestVector;
	bool bPathTracking;
	/// <summary>
	/// Upper bound on planning iterations. The loop ends when the counter reaches it, so a value of
	/// 0 or 1 leaves the path empty.
	/// </summary>
	public int trackCnt;

 	static Vector2 tv0, tv1;
	/// <summary>
	/// Compares only x and z through shared static vectors, so height differences never count.
	/// </summary>
	public static float Distance (Vector3 v0, Vector3 v1) {
		tv0.x = v0.x;
		tv0.y = v0.z;
		tv1.x = v1.x;
		tv1.y = v1.z;
		return Vector2.Distance(tv0, tv1);
	}

	public Vector3 target {
		get {
			if (path.Count > 0) {
				// At most one waypoint is dropped per read. An empty path returns the object's own
				// position.
				if (Distance (transform.position, path[0]) < IGNORE_DISTANCE) {
					path.RemoveAt(0);
				}
			}
			
			if (path.Count > 0) {
				return path[0];
			}
			return transform.position;
		}
	}

	public void SetDestination (Vector3 movePos, float _size) {
		size = _size;
		// Every destination gets a fixed y of -0.2.
		movePos.y = -0.2f;
		destinationVector = movePos;
		// A new destination inside the same tile only replaces the last waypoint and does not
		// replan.
		if ( (path.Count == 0) || (Block.Coordinate(destinationVector) != Block.Coordinate(preDestVector)) ) {
			preDestVector = destinationVector;
			SetCalcuratePath();
		} else {
			path[path.Count-1] = movePos;
		}
    }

	public bool bWalking {
		get {
			return (path.Count > 0) && (Distance(destinationVector, transform.position) > IGNORE_DISTANCE);
		}
	}

	public void Stop () {
		path.Clear();
	}

	/// <summary>
	/// Search node. travelRange is the summed XZ length from the root, and bSeek records that Seek
	/// has run on the node, which ASTAR treats as expanded.
	/// </summary>
	class PathNode {
		
		public Vector3 seekPos;
		public PathNode parentPath;
		public float travelRange;
		public bool bSeek;
	
		public PathNode (Vector3 vec, PathNode p = null) {
			seekPos = vec;
			parentPath = p;
			if (p != null) {
				travelRange = p.travelRange + Distance (p.seekPos, vec);
			}
		}

		/// <summary>
		/// Casts two rays to dest from points offset by size on each side of the travel direction,
		/// so a gap must be 2*size wide (0.3 for 0.15). Any Block other than PRESTAIR blocks the
		/// line, and hits on the player's current target are ignored.
		/// </summary>
		public bool Seek (Vector3 dest, float size = 0) {
			bSeek = true;
			dest.y = 0f;
			Vector3 startA = seekPos + ((Quaternion.AngleAxis(90, Vector3.up) * (dest-seekPos)).normalized * size);
			Vector3 startB = seekPos + ((Quaternion.AngleAxis(-90, Vector3.up) * (dest-seekPos)).normalized * size);
			foreach (RaycastHit hit in Physics.RaycastAll(startA, dest-startA, Vector3.Distance(startA, dest))) {
				if (Player.a.target == null || Player.a.target.transform != hit.transform) {
					Block b = hit.transform.gameObject.GetComponent<Block>();
	        		if (b != null && b.type != Block.Type.PRESTAIR) {
	        			return false;
	        		}
				}
			}
			foreach ( RaycastHit hit in Physics.RaycastAll (startB, dest-startB, Vector3.Distance(startB, dest))) {
				if (Player.a.target == null || Player.a.target.transform != hit.transform) {
					Block b = hit.transform.gameObject.GetComponent<Block>();
	        		if (b != null && b.type != Block.Type.PRESTAIR) {
	        			return false;
	        		}
				}
			}
			return true;
		}
	}

	bool FindPathNode (List<PathNode> temp, Vector3 vec) {
		foreach ( PathNode node in temp ) {
			// Duplicates are judged by tile coordinate, not by exact position.
			if ( Block.Coordinate(node.seekPos) == Block.Coordinate(vec) ) {
				return true;
			}
		}
		return false;
	}

	bool IsWall (Vector3 vec) {
		// A tile value of 0 is treated as a wall.
		return (Stage.a.GetTile(vec) == 0);
	}

	/// <summary>
	/// Returns null when a Block occupies the next cell. Otherwise it walks along dir while the
	/// cell ahead is open and both side cells (dirr is dir turned 90 degrees) are walls, stopping
	/// early on the destination's tile. A walk that ends with walls on both sides is a dead end and
	/// gives null. Otherwise the node sits at the first side opening.
	/// </summary>
	PathNode MakeBrenchNode (PathNode path, Vector3 dir) {

		if ( Block.GetBlock(path.seekPos + dir) == null ) {

			Vector3 vec = Block.Coordinate(path.seekPos) + dir;

			Vector3 dirr = Quaternion.AngleAxis(-90, Vector3.up) * dir;

			while ( !IsWall(vec + dir) && IsWall(vec - dirr) && IsWall(vec + dirr) ) {
				vec += dir;
				if ( Block.Coordinate(vec) == Block.Coordinate(destinationVector) ) {
					return new PathNode(vec, path);
				}
			}

			if ( IsWall(vec - dirr) && IsWall(vec + dirr) ) {
				return null;
			}

			return new PathNode(vec, path);
		}

		return null;
	}

	void SetCalcuratePath () {

		List<PathNode> tmpPath = new List<PathNode>();
		int c = 0;

		// The root has no parent, so the ASTAR backtrack below leaves the start position out of
		// the path.
		tmpPath.Add(new PathNode(transform.position));
		bPathTracking = true;
		PathNode node = tmpPath[0];
		path.Clear();

		while ( bPathTracking ) {

			if ( (++c) >= trackCnt ) {
				break;
			}

			// On a clear line, ASTAR rebuilds the route by following parents and ends it with the
			// destination. FASTFIND instead appends the destination to the greedy waypoints it has
			// already collected.
			if ( node.Seek(destinationVector, size) ) {

				bPathTracking = false;

				if(pathfindtype == PathfindType.FASTFIND) {
					path.Add(destinationVector);
				} else {
					path.Clear();
					path.Insert(0, destinationVector);
					while (node.parentPath != null) {
						path.Insert(0, node.seekPos);
						node = node.parentPath;
					}
				}
				break;
			}

			if (pathfindtype == PathfindType.FASTFIND) {
				// FASTFIND considers only the current node's children at each step.
				tmpPath.Clear();

				PathNode brenchNode;

				brenchNode = MakeBrenchNode (node, Vector3.forward);
				if ( brenchNode != null && Block.Coordinate(brenchNode.seekPos) != Block.Coordinate(node.seekPos) ) {
					tmpPath.Add(brenchNode);
				}
				brenchNode = MakeBrenchNode (node, Vector3.right);
				if ( brenchNode != null && Block.Coordinate(brenchNode.seekPos) != Block.Coordinate(node.seekPos) ) {
					tmpPath.Add(brenchNode);
				}
				brenchNode = MakeBrenchNode (node, Vector3.back);
				if ( brenchNode != null && Block.Coordinate(brenchNode.seekPos) != Block.Coordinate(node.seekPos) ) {
					tmpPath.Add(brenchNode);
				}
				brenchNode = MakeBrenchNode (node, Vector3.left);
				if ( brenchNode != null && Block.Coordinate(brenchNode.seekPos) != Block.Coordinate(node.seekPos) ) {
					tmpPath.Add(brenchNode);
				}

				tmpPath.Sort( delegate ( PathNode node0, PathNode node1 ) {
					// The int cast after scaling by 10 makes distances less than 0.1 apart compare
					// as equal.
					return (int)(Distance(node0.seekPos, destinationVector) * 10.0f - Distance(node1.seekPos, destinationVector) * 10.0f);
				});

				foreach ( PathNode tnode in tmpPath ) {
					// A child whose position is already a waypoint is skipped. If every child is
					// skipped, node stays put and its position is added again.
					if ( path.IndexOf(tnode.seekPos) < 0 ) {
						// On the first step, if the chosen child is not in clear sight, the
						// current tile is added as the first waypoint.
						if (path.Count == 0 && !node.Seek(tnode.seekPos, size)) {
							path.Add(Block.Coordinate(node.seekPos));
						}
						node = tnode;
						break;
					}
				}

				path.Add(node.seekPos);
				// After five waypoints, planning stops with a partial route that does not include
				// the destination.
				if (path.Count > 4) break;
			} else {
				PathNode brenchNode;

				brenchNode = MakeBrenchNode (node, Vector3.forward);
				if ( brenchNode != null && !FindPathNode(tmpPath, brenchNode.seekPos) ) {
					tmpPath.Add(brenchNode);
				}
				brenchNode = MakeBrenchNode (node, Vector3.right);
				if ( brenchNode != null && !FindPathNode(tmpPath, brenchNode.seekPos) ) {
					tmpPath.Add(brenchNode);
				}
				brenchNode = MakeBrenchNode (node, Vector3.back);
				if ( brenchNode != null && !FindPathNode(tmpPath, brenchNode.seekPos) ) {
					tmpPath.Add(brenchNode);
				}
				brenchNode = MakeBrenchNode (node, Vector3.left);
				if ( brenchNode != null && !FindPathNode(tmpPath, brenchNode.seekPos) ) {
					tmpPath.Add(brenchNode);
				}
				// The score is travelRange plus remaining distance. The list holds every node
				// found so far, and the first one not yet sought becomes next; if all have been
				// sought, node stays the same until the counter runs out.
				tmpPath.Sort( delegate ( PathNode node0, PathNode node1 ) {
					return (int)((node0.travelRange + Distance(node0.seekPos, destinationVector)) * 10.0f - (node1.travelRange + Distance(node1.seekPos, destinationVector)) * 10.0f);
				});

				foreach ( PathNode tnode in tmpPath ) {
					if ( !tnode.bSeek ) {
						node = tnode;
						break;
					}
				}
			}
		}

		// From 100 iterations onward, the computed path is replaced by a single waypoint at the
		// destination.
		if ( c >= 100 ) {
			// backup
			path.Clear();
			path.Insert(0, destinationVector);
		}
	}
}
