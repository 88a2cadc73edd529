using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Static breadth-first route finder over a fixed grid of waypoint indices; the waypoint positions
/// come from Registry.storeWaypoints and must share indices with ADJACENCY_LISTS.
/// </summary>
public class WaypointSystem : MonoBehaviour
{
    #region Public Constants

    //  120
    public const int OUTER_PAVILLION_POSITION = 120;

    #endregion

    // Distance under which a waypoint is close enough to stop searching
    private const float NEIGHBOURHOOD = 0.85f;

    #region Navigation Data definition

    #region Pone Areas Data

    /// <summary>
    /// Node indices of the spots customers can stop at; every entry must be a valid index into
    /// ADJACENCY_LISTS.
    /// </summary>
    public static int[] PAVILLIONS = new int[]
        {
            1,4,5,7,8,10,13,14,
            20,21,22,24,28,32,
            33,34,36,37,40,42,
            46,50,51,54,57,58,
            63,65,66,67,74,75,77,
            79,88,97,
            100,103,108,109,110,111,112,113,114,116,119,121,122,123,
        };

    /// <summary>
    /// Subset of node indices used for thief customers; same index rules as PAVILLIONS.
    /// </summary>
    public static int[] THIEF_PAVILLIONS = new int[]
        {
            32,40,50,51,57,58,
            63,67,74,75,79,
            88,103,104,
            111,119,122,123
        };

    /// <summary>
    /// Node indices of the shop exits.
    /// </summary>
    public static int[] EXIT = new int[] { 71, 84};

    /// <summary>
    /// Node indices of the queue spots.
    /// </summary>
    public static int[] QUEUE = new int[] { 106, 95, 81 };

    #endregion


    #region Waypoint System Core
    
    /// <summary>
    /// The paths are defined in a multi dimensional array of unity points
    /// ADJACENCY_LISTS is a representation of possible node to node routes
    /// each entry in the adjacency lists means each node which could be a 
    /// possible turn when the MovementSystem breaks down the route
    /// </summary>
    /// <value>The adjacency lists.</value>
    public static readonly int[][] ADJACENCY_LISTS = new int[][]
        {
		    new int[]{ 1,4 							}, 
		    new int[]{ 0,2 							}, 
	        new int[]{ 1,3,5						}, 
            new int[]{ 2,6							}, 
            new int[]{ 0,9							}, 
            new int[]{ 2,6,11 						}, 
            new int[]{ 3,5,7,12						}, 
            new int[]{ 6,13						    }, 
            new int[]{ 14						    }, 
            new int[]{ 4,10,15 						}, 
            new int[]{ 9,11,16 						}, 
            new int[]{ 5,10,12,17	 				}, 
            new int[]{ 6,11,13,18 					}, 
            new int[]{ 7,12,19 						}, 
            new int[]{ 8,22 						}, 
            new int[]{ 9,16,24 						}, 
            new int[]{ 10,15,17,25 					}, 
            new int[]{ 11,16,18,26 					}, 
            new int[]{ 12,17,19,27 					}, 
            new int[]{ 13,18,20,28 					}, 
            new int[]{ 19,21,29 					}, 
            new int[]{ 20,22,30 					}, 
            new int[]{ 14,21,31				 		}, 
            new int[]{ 24,33					 	}, 
            new int[]{ 15,23,25					 	}, 
            new int[]{ 16,24,26,34 					}, 
            new int[]{ 17,25,27,35 					}, 
            new int[]{ 18,26,28,36 					}, 
            new int[]{ 19,27,29						}, 
            new int[]{ 20,28,30,37 					}, 
            new int[]{ 21,29,31,38 					}, 
            new int[]{ 22,30,39 					}, 
            new int[]{ 33,40 						}, 
            new int[]{ 23,32,41 					}, 
            new int[]{ 25,35,43 					}, 
            new int[]{ 26,34,36,44 					}, 
            new int[]{ 27,35,45 					}, 
            new int[]{ 29,38,47 					}, 
            new int[]{ 30,37,39,48 					}, 
            new int[]{ 31,38,49 					}, 
            new int[]{ 32,41,52 					}, 
            new int[]{ 33,40,42,53					}, 
            new int[]{ 41,43,54						}, 
            new int[]{ 34,42,44,55					}, 
            new int[]{ 35,43,45,56					}, 
            new int[]{ 36,44,46,57					}, 
            new int[]{ 45,47,58						}, 
            new int[]{ 37,46,48,59					}, 
            new int[]{ 38,47,49,60					}, 
            new int[]{ 39,48,61						}, 
            new int[]{ 51,62						}, 
            new int[]{ 50,52,63						}, 
            new int[]{ 40,51,53,64					}, 
            new int[]{ 41,52,54,65					}, 
            new int[]{ 42,53,55						}, 
            new int[]{ 43,54,56,66					}, 
            new int[]{ 44,55,57,67					}, 
            new int[]{ 45,56,58						}, 
            new int[]{ 46,57,59						}, 
            new int[]{ 47,58,60,68					}, 
            new int[]{ 48,59,61,69					}, 
            new int[]{ 49,60,70						}, 
            new int[]{ 50,63,74						}, 
            new int[]{ 51,62,64						}, 
            new int[]{ 52,63,65,75					}, 
            new int[]{ 53,64,76						}, 
            new int[]{ 55,67,78						}, 
            new int[]{ 56,66,79						}, 
            new int[]{ 59,69,81						}, 
            new int[]{ 60,68,70,82					}, 
            new int[]{ 61,69,71,83					}, 
            new int[]{ 70							}, 
            new int[]{ 73,85						}, 
            new int[]{ 72,74,86						}, 
            new int[]{ 62,73,87						}, 
            new int[]{ 64,76,89						}, 
            new int[]{ 65,75,77,90					}, 
            new int[]{ 76,78,91						}, 
            new int[]{ 66,77,79,92					}, 
            new int[]{ 67,78,93						}, 
            new int[]{ 81,94						}, 
            new int[]{ 68,80,82,95					}, 
            new int[]{ 69,81,83						}, 
            new int[]{ 70,84,96						}, 
            new int[]{ 83							}, 
            new int[]{ 72,86,97						}, 
            new int[]{ 73,85,87,98					}, 
            new int[]{ 74,86,88,99					}, 
            new int[]{ 87,89,100					}, 
            new int[]{ 75,88,90,101					}, 
            new int[]{ 76,89,91,102					}, 
            new int[]{ 77,90,92,103					}, 
            new int[]{ 78,91,93,104					}, 
            new int[]{ 79,92						}, 
            new int[]{ 80,95,105					}, 
            new int[]{ 81,94,106					}, 
            new int[]{ 83,107						}, 
            new int[]{ 85,98						}, 
            new int[]{ 86,97,99,108					}, 
            new int[]{ 87,98,100,109				}, 
            new int[]{ 88,99,101					}, 
            new int[]{ 89,100,102,110				}, 
            new int[]{ 90,101,103,111				}, 
            new int[]{ 91,102,104					}, 
            new int[]{ 92,103,112					}, 
            new int[]{ 94,106						}, 
            new int[]{ 95,105						}, 
            new int[]{ 96,113						}, 
            new int[]{ 98,109,114					}, 
            new int[]{ 99,108,115					}, 
            new int[]{ 101,111,117					}, 
            new int[]{ 102,110,118					}, 
            new int[]{ 104,120						}, 
            new int[]{ 107,121						}, 
            new int[]{ 108,115,122					}, 
            new int[]{ 109,114,116,123				}, 
            new int[]{ 115,117,124					}, 
            new int[]{ 110,116,118,125				}, 
            new int[]{ 111,117,119,126				}, 
            new int[]{ 118,120,127					}, 
            new int[]{ 112,119,128					}, 
            new int[]{ 113							}, 
            new int[]{ 114							}, 
            new int[]{ 115,124						}, 
            new int[]{ 116,123,125					}, 
            new int[]{ 117,124,126					}, 
            new int[]{ 118,125,127					}, 
            new int[]{ 119,126						}, 
            new int[]{ 120							}, 
        };

    #endregion
    
    // Weights is a reference range of paths
    static int[] weights = null;

    // Flags the target node found through the exploration grid
    static bool passTargetFound= false;

    // Cached distance used while searching the nearest nodes
    static float cacheF = 0f;

    #endregion

    #region Waypoint Strategy Logic

    /// <summary>
    /// Search an Adjacency List path by a given point fro starting point and the final target.
    /// </summary>
    /// <returns>The me a path.</returns>
    /// <param name="from">From.</param>
    /// <param name="to">To.</param>
    public static Vector3[] FindMeAPath(Vector3 from, Vector3 to)
    {
	    // nodes[0] is the start node and nodes[1] the end node; either is -1 when storeWaypoints
	    // is empty, which would throw in the next call.
	    int[] nodes = GetNearestNodes(from, to);
	    return FindMeAPath(nodes[0], nodes[1]);
    }
    /// <summary>
    /// Search an Adjacency List path by a given point fro starting point and the final target.
    /// </summary>
    /// <returns>The me a path.</returns>
    /// <param name="from">From.</param>
    /// <param name="endNode">End node.</param>
    public static Vector3[] FindMeAPath(Vector3 from, int endNode)
    {
        // Without waypoint positions there is nothing to match the start point to, so no path is
        // returned.
        if(Registry.storeWaypoints == null || Registry.storeWaypoints.Length == 0)
            return null;

        return FindMeAPath(GetNearestNode(from), endNode);
    }

    /// <summary>
    /// Index-based entry point; both nodes must be valid ADJACENCY_LISTS indices, and the path
    /// points are read from Registry.storeWaypoints at those same indices.
    /// </summary>
    public static Vector3[] FindMeAPath(int startNode, int endNode)
    {
        #region Path Weights

        // Weights are shared static state, so each search must reset them first; concurrent
        // searches would overwrite each other.
        ResetWeights();

        // Zero means the start node we are initiating from, NO MOVEMENT IS NEEDED
        weights[startNode] = 0;

        // The crawl starts from the start node's neighbours, which therefore get weight 1, their
        // unvisited neighbours weight 2, and so on.
        CrawlAdjacencyList(ADJACENCY_LISTS[startNode], endNode);

        // If the end node was never reached its weight stays 999 and the walk back cannot descend
        // to zero.
        return CalculatePathFromWeights(endNode);

        #endregion
    }
    
    /// <summary>
    /// Gets the nearest nodes of two different points.
    /// </summary>
    /// <returns>The nearest nodes.</returns>
    /// <param name="position1">Position1.</param>
    /// <param name="position2">Position2.</param>
    public static int[] GetNearestNodes(Vector3 position1, Vector3 position2)
    {
	    // -1 stays as the result when there are no waypoints.
	    int nearNode1=-1, nearNode2=-1;
	    float near1 = float.PositiveInfinity;
	    float near2 = float.PositiveInfinity;

	    for (int i = 0; i < Registry.storeWaypoints.Length; i++)
        {
            // cacheF is written inside the condition so the same distance can be stored without
            // measuring it twice.
            if ((cacheF = Vector3.Distance(Registry.storeWaypoints[i], position1)) < near1)
            {
			    nearNode1 = i;
			    near1 = cacheF;
		    }
            if ((cacheF = Vector3.Distance(Registry.storeWaypoints[i], position2)) < near2)
            {
			    nearNode2 = i;
			    near2 = cacheF;
		    }
            // Stop early only when both points already sit within NEIGHBOURHOOD of a waypoint; the
            // nearest found so far is kept, so a closer waypoint later in the list can be missed.
            if (near1 < NEIGHBOURHOOD && near2 < NEIGHBOURHOOD)
                break;
	    }

	    return new int[]{ nearNode1, nearNode2 };
    }

    public static int GetNearestNode(Vector3 position)
    {
	    int nearestNode = -1;
	    // Starting from infinity means the first waypoint always becomes the nearest.
	    float nearestDistance = cacheF = float.PositiveInfinity;

	    for (int i = 0; i < Registry.storeWaypoints.Length; i++)
        {
            if ((cacheF = Vector3.Distance(Registry.storeWaypoints[i], position)) < nearestDistance)
            {
			    nearestNode = i;
			    nearestDistance = cacheF;
                // The first waypoint closer than NEIGHBOURHOOD ends the scan, even if a later one
                // is closer.
                if (nearestDistance < NEIGHBOURHOOD)
                    break;
		    }
	    }

        // Only reachable when storeWaypoints is empty, leaving the -1 default.
        if (nearestNode < 0 || nearestNode >= Registry.storeWaypoints.Length)
            Debug.LogWarning("WaypointSystem.GetNearestNode() returned an abnormal value: [" + nearestNode + "]");

	    return nearestNode;
    }

    /// <summary>
    /// Resets and initializes the weight array
    /// </summary>
    static void ResetWeights()
    {
	    // Reset and initialize the weights list 
        if (weights == null)
            weights = new int[ADJACENCY_LISTS.Length];
        // 999 marks a node as not yet reached; the crawl and the walk back both rely on this
        // value.
        for (int i = 0; i < ADJACENCY_LISTS.Length; i++)
            weights[i] = 999;
    }

    #region Recursive Methods

    // Method facade to recursively calculate the path and its weight

    /// <summary>
    /// Crawls the adjacency list.
    /// 
    /// NodeA leads to NodeB - OR - by NodeA leads to other nodes
    /// </summary>
    /// <param name="step">Step.</param>
    /// <param name="target">Target.</param>
    static void CrawlAdjacencyList(int[] step, int target) 
    {
   	    // Weight starts at 0 and is raised to 1 before the first ring is scored.
   	    CrawlAdjacencyList(step, target, 0);
    }

    /// <summary>
    /// Crawls the adjacency list and loads up the weight array
    /// 
    /// NodeA leads to NodeB - OR - by NodeA leads to other nodes
    /// </summary>
    /// <param name="step">Step.</param>
    /// <param name="target">Target.</param>
    /// <param name="weight">Weight.</param>
    static void CrawlAdjacencyList(int[] step, int target, int weight)
    {
	    // Each recursion level is one ring further from the start, so weight equals the number of
	    // hops.
	    weight++;
	    List<int> newStep = new List<int>();
	    // Reset per ring so only a hit in the current ring stops the recursion.
	    passTargetFound = false;

	    foreach (int i in step)
        {

		    // A node keeps the first, smallest weight it gets; later rings never overwrite it.
		    if (weights[i] == 999)
            {
			    if (i == target)
				    passTargetFound = true;
			    weights[i] = weight;
		    }

		    foreach (int j in ADJACENCY_LISTS[i])
            {

			    // Only unvisited nodes go into the next ring, and Contains prevents the same node
			    // being queued twice from two neighbours.
			    if (weights[j] == 999 && !newStep.Contains(j))
				    newStep.Add(j);
		    }
	    }

        // Recursion ends when the target is scored or no unvisited nodes remain; depth grows with
        // the path length.
        if(!passTargetFound && newStep.Count > 0)
		    CrawlAdjacencyList(newStep.ToArray(), target, weight);
    }
    #endregion

    /// <summary>
    /// Walks the weights back from the end node to the start node
    /// and returns the resulting path, start node first
    /// </summary>
    /// <param name="endNode">End node.</param>
    static Vector3[] CalculatePathFromWeights(int endNode)
    {
	    // Nodes are pushed from the end backwards, so popping via ToArray gives start-first order.
	    Stack<Vector3> path = new Stack<Vector3>();
        int[] nextStep;
        // Example: end node three hops away has weight 3; each loop finds a neighbour with a lower
        // weight until weight 0, the start node, is reached.
        int currentWeight = weights[endNode];
	    int nextNode = endNode, i = 0;

	    //crawl the path weights to find a way to get to the starting node
	    do
        {
            // The current node is pushed before moving on, so every node on the route except the
            // start is added here.
            path.Push(Registry.storeWaypoints[endNode]);
		    nextStep = ADJACENCY_LISTS[endNode];

		    // Shuffling the neighbours picks randomly among equally short routes; it also reorders
		    // the ADJACENCY_LISTS entry in place.
		    System.Array.Sort(
                nextStep, 
                (int a, int b) => { 
                    // Returns -1, 0 or 1 at random; the upper bound of the int overload of
                    // Random.Range is exclusive.
                    return UnityEngine.Random.Range(-1, 2); 
                });
    
		    for (i = 0; i < nextStep.Length; i++)
            {
			    // Takes the lowest weight among neighbours; because the start node is 0 and
			    // weights step by one, a route downhill always exists once the end was reached.
			    if (weights[nextStep[i]] < currentWeight)
                {
				    currentWeight = weights[nextStep[i]];
				    nextNode = nextStep[i];
			    }
		    }
		    endNode = nextNode;
	    } while (currentWeight > 0);

        // The loop stops after moving onto the start node, so it is pushed here.
        path.Push(Registry.storeWaypoints[endNode]);

	    return path.ToArray();

    }

    #endregion
}
