/*
 * A grid enemy that keeps itself listed in Program.enemies and, each tick, either attacks the
 * player or steps one tile along a path from an A*-style search. FindPath keeps an open list
 * (foundNodes) and a closed list (evaluatedNodes). It expands every node tied for the lowest F
 * then G cost through FindNeighbourNodes, then walks parent links back from the destination. Nodes
 * compare equal by coordinates alone, so List.Contains, IndexOf and Remove match an existing entry
 * for the same tile.
 */
using SdlDotNet.Core;
using SdlDotNet.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DimensionalDungeon
{
	public class Enemy : Entity
	{
		public Enemy(string name = "Enemy", string surface = "", int maxHealth = 10, int damage = 1, int speed = 1, int x = 0, int y = 0) : base(name, surface, x, y)
		{
			if (!Program.enemies.Contains(this))
				Program.enemies.Add(this);
			Speed = speed;
		}

		public override void Destroy()
		{
			base.Destroy();
			Program.enemies.Remove(this);
		}

		public override void Recreate(int? x = null, int? y = null)
		{
			base.Recreate(x, y);
			if (!Program.enemies.Contains(this))
				Program.enemies.Add(this);
		}

		public override void Start()
		{

		}

		/// <summary>
		/// Attacks when the Manhattan distance to the player is 0 or 1. Otherwise it adds the
		/// offset to the first path node, which is adjacent, so each tick moves at most one tile;
		/// Move(int,int) adds that offset without a traversability check.
		/// </summary>
		public override void Tick()
		{
			//Basic AI
			if (Math.Abs(x - Program.player.x) + Math.Abs(y - Program.player.y) <= 1)
			{
				Attack(Program.player);
				return;
			}
			// Null means no route was found within the search limit, and the enemy stays where it
			// is this tick.
			List<Node> path = FindPath(x, y, Program.player.x, Program.player.y);
			if (path == null)
			{
				return;
			}
			Move(path[0].x - x, path[0].y - y);
		}


		public List<Node> FindPath(int startX, int startY, int destX, int destY)
		{
			Node startNode = new Node(startX, startY);
			List<Node> foundNodes			= new	List<Node>	{startNode};
			List<Node> evaluatedNodes	= new	List<Node>			{};

			//no path was found
			if (!FindNeighbourNodes(ref foundNodes, ref evaluatedNodes, ref startNode, destX, destY))
			{
				return null;
			}

			Node currentNode = startNode;


			bool foundNewNodes;
			bool reachedDestination = false;
			do
			{
				// All nodes tied on lowest F and G are expanded in one pass; breaking on the
				// destination leaves currentNode at it, which the check after the foreach detects.
				List<Node> foundNodesWithLowestFCost	= GetLowestFCostNodes(foundNodes);
				foundNewNodes					= false;
				foreach (Node node in foundNodesWithLowestFCost)
				{

					currentNode = node;
					foundNodes.Remove(currentNode);
					evaluatedNodes.Add(currentNode);
					if (currentNode.x == destX && currentNode.y == destY)
					{
						break;
					}
					// The loop keeps going while any expansion in this pass left the open list
					// non-empty.
					foundNewNodes		|= FindNeighbourNodes(ref foundNodes, ref evaluatedNodes, ref currentNode, destX, destY);
				}
				if (currentNode.x == destX && currentNode.y == destY)
				{
					reachedDestination = true;
					break;
				}
			}
			while (foundNewNodes);
			if (!reachedDestination)
				return null;

			List<Node> path = new List<Node> { currentNode };
			// Walks parents until the node whose parent is the start, so the start tile is
			// excluded and path[0] is the first step. Example: start (0,0) and destination (2,0)
			// along a clear row give [(1,0),(2,0)].
			while (currentNode.parent.x != startX || currentNode.parent.y != startY)
			{
				currentNode = currentNode.parent;
				path.Add(currentNode);
			}
			path.Reverse();

			return path;
		}

		/// <summary>
		/// Builds the four orthogonal neighbours with G one step beyond currentNode and opens those
		/// not yet evaluated. They must also be traversable or be the destination, and lie within
		/// 20 tiles of the enemy. Returns whether the open list is non-empty afterwards, not
		/// whether anything was added.
		/// </summary>
		public bool FindNeighbourNodes(ref List<Node> foundNodes, ref List<Node> evaluatedNodes, ref Node currentNode, int destX, int destY)
		{
			List<Node> neighbours = new List<Node>();

			neighbours.Add(new Node(currentNode.x, currentNode.y + 1, currentNode, destX, destY));
			neighbours.Add(new Node(currentNode.x + 1, currentNode.y, currentNode, destX, destY));
			neighbours.Add(new Node(currentNode.x, currentNode.y - 1, currentNode, destX, destY));
			neighbours.Add(new Node(currentNode.x - 1, currentNode.y, currentNode, destX, destY));

			//for each possible node
			foreach (Node neighbour in neighbours)
			{
				if (!evaluatedNodes.Contains(neighbour))						//if not in closedList
				{
					// The destination is let through even on a non-traversable tile, so the search
					// can end on it.
					if (Program.world.TileIsTraversable(neighbour.x, neighbour.y) || (neighbour.x == destX && neighbour.y == destY))							//if neighbour is traversable or is the destination
					{
						// Manhattan radius of 20 around the enemy's own tile bounds the search; a
						// player farther away yields no path.
						if (Math.Abs(neighbour.x - x) + Math.Abs(neighbour.y - y) <= 20)
						{
							// Example: an open entry with G 5, reached now from a node with G 3,
							// gives 4 < 5, so the entry is swapped for the new node with
							// currentNode as parent.
							if (!foundNodes.Contains(neighbour) || currentNode.gCost + 1 < foundNodes[foundNodes.IndexOf(neighbour)].gCost)			//if neighbour is not in openList or new path is shorter
							{
								neighbour.parent = currentNode;
								// Remove matches by coordinates, so the open list keeps one node
								// per tile.
								if (foundNodes.Contains(neighbour))
									foundNodes.Remove(neighbour);
								foundNodes.Add(neighbour);
							}
						}
					}
				}
			}


			if (foundNodes.Count == 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the open nodes tied for the lowest F cost, keeping only those with the lowest G
		/// among them. Example: F costs 6, 5, 5 with G costs 2, 3, 2 give only the third node. An
		/// empty list gives an empty result.
		/// </summary>
		public List<Node> GetLowestFCostNodes(List<Node> foundNodes)
		{
			List<Node> lowestCostNodes = new List<Node>();
			foreach (Node node in foundNodes)
			{
				//the first node is always added
				if (lowestCostNodes.Count == 0)
				{
					lowestCostNodes.Add(node);
				}
				//if the cost of a node is lower, it replaces the current lowest nodes
				else if (node.fCost < lowestCostNodes[0].fCost)
				{
					lowestCostNodes.Clear();
					lowestCostNodes.Add(node);
				}
				else if (node.fCost == lowestCostNodes[0].fCost)
				{
					if (node.gCost < lowestCostNodes[0].gCost)
					{
						lowestCostNodes.Clear();
						lowestCostNodes.Add(node);
					}
					else if (node.gCost == lowestCostNodes[0].gCost)
					{
						lowestCostNodes.Add(node);
					}
				}
			}
			return lowestCostNodes;
		}

		/// <summary>
		/// One tile in the search: G counts steps from the start, H is the Manhattan distance to
		/// the destination, F is their sum, and parent links back toward the start.
		/// </summary>
		public class Node : IEquatable<Node>
		{
			public int x;
			public int y;
			public float gCost;
			public float hCost;
			public float fCost;
			public Node parent;

			/// <summary>
			/// Start-node form: costs stay 0 and parent stays null.
			/// </summary>
			public Node(int x, int y)
			{
				this.x = x;
				this.y = y;

			}

			public Node(int x, int y, Node currentNode, int destX, int destY)
			{
				this.x = x;
				this.y = y;
				CalculateCosts(currentNode, destX, destY);
			}

			/// <summary>
			/// Example: from a node with G 2 to tile (3,4), destination (6,8), gives G 3, H 3+4 =
			/// 7, F 10.
			/// </summary>
			public void CalculateCosts(Node currentNode, int destX, int destY)
			{
				gCost = currentNode.gCost + 1;
				hCost = Math.Abs(destX - x) + Math.Abs(destY - y);
				fCost = gCost + hCost;
			}

			public bool Equals(Node other)
			{
				if (x == other.x && y == other.y)
				{
					return true;
				}
				return false;
			}
		}
	}
}
