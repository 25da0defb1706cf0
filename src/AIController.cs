using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// Only to be attached to 'AI' controlled players.
// Moves them along the previously calculated path, and tells them when to move & jump.

public class AIController : MonoBehaviour
{

    // Debug flags
    public const bool enableDebug = false;
    public const bool enableShowDecisions = false;


    // Gameplay constants

    public const float reachDistanceSqr = 3f * 3f; // distance to be from a path point before considering it reached
    public const float posCheckInterval = 0.3f; // how often to check position

    public const int scannerCount = 500; // the maximum number of paths being considered
    public const int maxScanAdvancesPerFrame = 40; // the maximum number of adjustments to the scanner per frame
    public const int maxScanSteps = 100; // the maximum number of points travelled without a decision before giving up

    public const float walkAdjustSpeed = 4f; // speed that input turns towards intended input (for smoothing)

    public const float stepMaxTime = 5f; // maximum time allowed between waypoints before resetting

    public const float pickupMaxTime = 3f; // maximum time to spend going to a pickup before giving up
    public const float pickupMaxBurn = 3f; // how long to stop seeking pickups after an attempt fails

    public const float defScorePerGun = 1f; // how much they like getting ammo to add to their inventory
    public const float defScorePerHealth = 1f; // how much they like health, at 100%
    public const float defScorePerMetre = 0.01f; // how much they don't like going further getting ammo/health
    public const float variationScore = 0.2f; // amount of variation between different soldier's scoring metres (+/-)

    public const float scoreAdjustPerGun = 0.9f; // adjust how much they like health/ammo (1-x)^(number of guns available)
    public const bool scoreAdjustByHealth = true; // adjust how much they like items as their health improves (1-health)

    public const float confidencePerGun = 0.4f; // how confident each gun makes them feel
    public const float confidencePerHealth = 2f; // confidence added factor multiplied by 0-1 where 1=healthy

    public const int scanTimeMin = 40; // waypoints travelled before choosing shortest path to random item
    public const int scanTimeMax = 60;

    // Temp variables

    private float posCheckDelay; // for throttling processing
    private List<int>[] scanner; // for pathfinding algorithm
    private bool[] scannerActive;
    private bool[] scannerDeadend;
    private int scannerLast;
    private bool scanning;
    private int scanSteps; // count number of steps taken by the scanner to ensure it doesn't spiral off to oblivion

    // processed information
    private Soldier soldier;
    private Controller con;
    private CharacterController m_CharacterController;
    private float maxClimb; // maximum height we can climb before we have to jump
    private float tillGround; // maximum distance before jumping when detecting drops

    private int curWaypoint = -1; // waypoint to start from when planning my next move
    private int target = -1; // plot the path to this waypoint using A*

    // tweakable factors that affect their gameplay
    private float pathTime; // time taken on current waypoint so far
    private float pickupTime;
    private float pickupBurn;

    private float scorePerGun;
    private float scorePerHealth;
    private float scorePerMetre;

    // temp
    private List<int> passedPoints = new List<int>(); // for pathfinding algorithm (already used)
    private int scanTime; // used to let my scanner find a few paths before stopping and looking at options

    [HideInInspector]
    public bool mustReset; // for detecting problems and doing an emergency reset
    private List<int> follow = new List<int>(); // plot the path to follow here
    private List<int> nextPoints = new List<int>();
    [HideInInspector]
    public Vector3 moveTo = Vector3.forward;

    private List<Pickup> goForPickup = new List<Pickup>(); // quickly go and pick up an item before continuing to the target

    void Awake()
    {
        soldier = GetComponent<Soldier>();
        con = GetComponent<Controller>();
        m_CharacterController = GetComponent<CharacterController>();

        // This is the cylindrical half of the capsule height; ledges below this step can be walked
        // up without a jump.
        maxClimb = (m_CharacterController.height - m_CharacterController.radius * 2f) * 0.5f;
        // This is the distance from the pivot down to the feet plus 3.5m; a drop deeper than that
        // triggers a jump.
        tillGround = (m_CharacterController.height) * 0.5f - m_CharacterController.center.y + 3.5f; // distance from my feet to ground

        scanner = new List<int>[scannerCount];
        scannerActive = new bool[scannerCount];
        scannerDeadend = new bool[scannerCount];

        for (int i = 0; i < scannerCount; i++)
        {
            scanner[i] = new List<int>();
            scannerActive[i] = false;
            scannerDeadend[i] = false;
        }

        scanTime = 0;

        // Each soldier gets its own ±20% weighting, so bots value pickups and distance
        // differently.
        scorePerGun = defScorePerGun * Random.Range(1f - variationScore, 1f + variationScore);
        scorePerHealth = defScorePerHealth * Random.Range(1f - variationScore, 1f + variationScore);
        scorePerMetre = defScorePerMetre * Random.Range(1f - variationScore, 1f + variationScore);
    }

    public void Reset()
    {
        curWaypoint = -1;
        posCheckDelay = 0f;
        target = -1;
        scanning = false;
        pathTime = 0f;
        scanSteps = 0;
        follow.Clear();
        for (int i = 0; i < scannerCount; i++)
        {
            scanner[i].Clear();
            scannerActive[i] = false;
            scannerDeadend[i] = false;
        }
        passedPoints.Clear();
        scanTime = 0;
        goForPickup.Clear();
    }

    void Update()
    {
        // With no waypoint graph, navigation stays idle and any previous input is left unchanged.
        if (Globals.paused || AIOutliner.waypoint.Count == 0 || soldier.deadState)
        {
            return;
        }

        // Resets are held back while the map editor is active, so the graph is not rebuilt from a
        // half-edited state.
        if (mustReset && !MapEditor.editing)
        {
            mustReset = false;
            Reset();
        }

        if (posCheckDelay > 0f)
        {
            posCheckDelay -= Time.deltaTime;
        }

        // find my current waypoint

        if (curWaypoint < 0 || curWaypoint >= AIOutliner.waypoint.Count)
            curWaypoint = MyPos(); // current waypoint is not valid, so get a new one
        else if ((transform.position - AIOutliner.waypoint[curWaypoint]).sqrMagnitude > reachDistanceSqr)
            curWaypoint = MyPos(); // we're too far away from current waypoint, so get a new one

        // calculate paths

        if (curWaypoint >= 0 && target < 0 && !scanning && follow.Count == 0)
        {
            // calculate A* pathfinding to find everything accessible within that period of time
            scanTime = Random.Range(scanTimeMin, scanTimeMax);
            // With no target set, the scan explores outward and ChoosePath picks the best ending
            // after scanTime frames.
            UpdatePath();
        }

        // update scanner if we're making paths

        bool reset = false;
        int iterations = 0;
        bool resetScanStart = false;

        if (scanning)
        {
            for (int i = scannerLast; i < scannerCount; i++)
            {
                if (!scannerActive[i] || scannerDeadend[i])
                    continue;

                iterations++;
                // The scan is spread over frames: the next frame resumes from scannerLast, capped
                // at 40 advances.
                if (iterations > maxScanAdvancesPerFrame)
                {
                    scannerLast = i;
                    resetScanStart = true;
                    break;
                }

                int lastPoint = scanner[i][scanner[i].Count-1]; // the underlying index number of the last point in each waypoint

                if (target >= 0) // we're looking for a single target
                {
                    // This branch only runs with target set. Nothing in this file sets target, so
                    // the exploring mode is the one in use.
                    if (AIOutliner.paths[lastPoint].Contains(target)) // we found the target
                    {
                        follow.AddRange(scanner[i]); // add everything to follow list
                        follow.Add(target);
                        scanning = false;
                        scanSteps = 0;
                        pathTime = 0f;
                        break; // done
                    }
                }

                nextPoints.Clear();

                // Copy path list, taking away all points that the scanner has already passed
                foreach (int val in AIOutliner.paths[lastPoint])
                {
                    // passedPoints is shared by all scanners, so each waypoint is claimed by only
                    // one branch and branches never overlap.
                    if (!passedPoints.Contains(val))
                        nextPoints.Add(val);
                }

                if (nextPoints.Count == 0) // deadend, do not advance further
                {
                    // A dead-end is skipped but stays active, so ChoosePath can still pick its
                    // route.
                    scannerDeadend[i] = true; // if we call UpdatePath() to start a new scan, this scanner is still showing as a deadend 
                }
                else
                {
                    // One or more pathways are available
                    // Create a new scanner for each pathway (ignoring/skipping any points that have been passed linearly before
                    int attempts = 0;
                    // Each extra branch copies this scanner into a free slot; the last remaining
                    // point is left to extend this scanner itself.
                    while (nextPoints.Count > 1)
                    {
                        attempts++;
                        // This caps the loop in case free scanners run out.
                        if (attempts > scannerCount)
                        {
                            break;
                        }

                        bool made = false;
                        for (int j = 0; j < scannerCount; j++)
                        {
                            // find an inactive scanner and use it
                            if (j != i && !scannerActive[j])
                            {
                                scannerActive[j] = true;

                                scanner[j].AddRange(scanner[i]);
                                int r = Random.Range(0, nextPoints.Count);
                                scanner[j].Add(nextPoints[r]);
                                passedPoints.Add(nextPoints[r]);
                                nextPoints.RemoveAt(r);
                                made = true;


                                break;
                            }
                        }

                        if (!made) // there were no scanners available, so ignore remaining pathways
                        {
                            // When all scanners are used up, the rest of this frame's scan is
                            // dropped; unassigned points may be rediscovered later from other
                            // branches.
                            if (scanTime > 0)
                            {
                                reset = true;
                                break;
                            }
                        }
                    }

                    // let the final one (or the only one, if only one pathway was found) keep going with its current scanner
                    scanner[i].Add(nextPoints[0]);
                    passedPoints.Add(nextPoints[0]);
                    nextPoints.Clear();
                }

                if (reset)
                {
                    break;
                }
            }
        }

        if (!resetScanStart)
        {
            scannerLast = 0;
        }


        if (scanning && target < 0)
        {
            // scanTime counts frames, not waypoints, so exploration depth depends on the frame
            // rate and per-frame limits.
            scanTime--;
            if (scanTime <= 0)
            {
                ChoosePath();
            }
        }

        if (scanning && target >= 0)
        {
            // check we haven't got stuck like a loser
            scanSteps++;
            // maxScanSteps only applies to the targeted search; exploring scans end through
            // scanTime.
            if (scanSteps > maxScanSteps)
            {
                // may have got stuck in an infinite loop, abort & retry
                mustReset = true;
            }
        }

        if (pickupBurn > 0)
        {
            pickupBurn -= Time.deltaTime;
        }

        if (pickupTime > pickupMaxTime) // unable to get to a pickup, so abort all pickups
        {
            pickupTime = 0f;
            pickupBurn = pickupMaxBurn; // timeout before trying to pick another goal
            goForPickup.Clear();
        }

        if (goForPickup.Count > 0 && pickupBurn <= 0f)
        {
            // Go and pick something up
            pickupTime += Time.deltaTime;

            MoveToTarget(goForPickup[0].transform.position);
            // The pickup is treated as collected once it enters delayedPickup, which the soldier
            // fills on touch.
            if (soldier.delayedPickup.Contains(goForPickup[0]))
            {
                goForPickup.RemoveAt(0);
                pickupTime = 0f;
            }
        }
        else if (follow.Count > 0)
        {
            // Follow path for main goal
            Vector3 curFollow = AIOutliner.waypoint[follow[0]];
            if ((transform.position - curFollow).sqrMagnitude < reachDistanceSqr)
            {
                if (pickupBurn <= 0f)
                {
                    foreach (Pickup pickup in AIOutliner.waypointPickups[follow[0]])
                    {
                        if (!pickup || soldier.delayedPickup.Contains(pickup))
                            continue;
                        // Medkits are only sought when health is below full (1 = 100%); ammo and
                        // guns are always sought.
                        if (pickup.action != Pickup.action_med || soldier.health < 1f)
                            goForPickup.Add(pickup);
                    }
                }

                // Waypoint pickups are queued before this waypoint is dropped, so the detour runs
                // before the route continues.
                follow.RemoveAt(0);
                pathTime = 0f;
                if (follow.Count == 0)
                    target = -1;
            }
            else // move towards next waypoint
            {
                MoveToTarget(curFollow);
                pathTime += Time.deltaTime;
                if (pathTime > stepMaxTime)
                {
                    mustReset = true;
                }
                else
                {
                    // check if the waypoint is too high, becuase our raycast might not hit it, e.g. waypoint is inaccessible on a vertical wall

                    Vector3 dirToFollow = curFollow - transform.position;
                    // A vertical gap over about 4.24m (18 = 4.24²) means the waypoint may be on a
                    // wall; if it is right overhead and not in sight, the route is reset.
                    if (dirToFollow.y * dirToFollow.y > 18f)
                    {
                        dirToFollow.y = 0f;
                        if (dirToFollow.sqrMagnitude < reachDistanceSqr)
                        {
                            if (!AIController.LOS(transform.position, curFollow))
                            {
                                Debug.DrawLine(transform.position, curFollow, Color.red, 2f);
                                mustReset = true;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            con.ResetInput();
        }
    }

    // decides whether it must jump, then adjusts Input and Jump in readiness for ProcessInput

    private void MoveToTarget(Vector3 mytarget)
    {
        Vector3 dirToTarget = mytarget - transform.position;

        if (Globals.is2D)
        {
            dirToTarget.z = 0; // project to XY plane
        }

        Vector3 dirToTargetFlatten = dirToTarget;
        dirToTargetFlatten.y = 0;

        Vector2 planeRelToTargetFlatten = new Vector2(dirToTarget.x, dirToTarget.z); // 2D (dist from feet to groundPos),(dist from me to target)

        RaycastHit hit;
        // A wall at knee height (below maxClimb) within radius+1m on the block layer triggers a
        // jump.
        con.m_Jump = Physics.Raycast(transform.position + Vector3.down * maxClimb, dirToTargetFlatten, out hit, m_CharacterController.radius + 1f, 1 << Globals.blockLayer);
        
        if (con.m_Jump)
        {
            // Sliding along the hit surface turns the soldier along the wall rather than into it.
            dirToTarget = Vector3.ProjectOnPlane(dirToTarget, hit.normal);
            
        }
           
        moveTo = dirToTarget;
       
        Vector2 inputTo = Vector2.zero;

        if (!Globals.is2D)
        {
            Vector3 lookRot = (Quaternion.LookRotation(transform.forward).eulerAngles);
            Vector3 rotTar = Quaternion.LookRotation(dirToTarget).eulerAngles;
            // Input is the target heading relative to facing: dead ahead gives (0,1), and 90
            // degrees to the right gives (1,0).
            float angDif = MouseLook.angle_difference(rotTar.y, lookRot.y);

            inputTo = Quaternion.Euler(0f, 0f, -angDif) * Vector3.up;
        }
        else
        {
            inputTo.x = Mathf.Sign(dirToTarget.x);
        }

        // Input eases toward the goal at 4 units/s; a full reversal takes 0.5s, which smooths
        // turning.
        con.m_Input = Vector2.MoveTowards(con.m_Input, inputTo, walkAdjustSpeed * Time.deltaTime);

        // drop detection
        // raycast along the direction we're moving in, check whether there's a solid surface within x metres

        if (!con.m_Jump && planeRelToTargetFlatten.magnitude > -dirToTarget.y * 2f)
        {
            // if raised, detect a height difference and move, but ignore it if we're trying to climb off something
            Vector3 whereToMove = Vector3.zero;

            if (!Globals.is2D)
            {
                whereToMove = transform.forward * con.m_Input.y + transform.right * con.m_Input.x;
            }
            else
            {
                whereToMove = Vector3.right * con.m_Input.x;
            }
            // The ground probe starts half a radius ahead; if nothing is found within tillGround,
            // the soldier jumps the gap.
            con.m_Jump = !Physics.Raycast(transform.position + whereToMove * m_CharacterController.radius * 0.5f, Vector3.down, tillGround, 1 << Globals.blockLayer);
        }

    }

    // assemble A* information
    void UpdatePath()
    {
        if (curWaypoint < 0)
        {
            Debug.Log("Error: requested UpdatePath without having curWaypoint");
            return;
        }

        scannerLast = 0;


        // set up a clean A* thingy where the scanners start on the current point
        for (int i = 0; i < scannerCount; i++)
        {
            scannerActive[i] = false;
            scanner[i].Clear();
        }
        passedPoints.Clear();
        follow.Clear();

        scannerActive[0] = true;
        scanner[0].Add(curWaypoint);
        scanning = true;
        scanSteps = 0;

    }

    // once we've found everything within a certain foreseeable period of time,
    // choose where we want to go based on our needs (health/clips &c)
    void ChoosePath()
    {
        int numClips = soldier.gunholder.inventory.Count;

        if (soldier.gunholder.gun.clips > 0)
        {
            numClips += soldier.gunholder.gun.clips;
        }

        foreach (GameObject gun in soldier.gunholder.inventory)
        {
            Gun gunScript = gun.GetComponent<Gun>();
            if (gunScript && gunScript.clips > 0)
            {
                numClips += gunScript.clips;
            }
        }

        // Each clip or gun held multiplies ammo appeal by 0.9. With 5 clips, 0.9^5 ≈ 0.59.
        float clipFactor = scorePerGun * Mathf.Pow(scoreAdjustPerGun, numClips);
        // Medkit appeal follows (1 - health), so the most hurt value medkits most.
        float healthFactor = scorePerHealth * (1f - Mathf.Clamp01(soldier.health));

        int bestMatch = -1;
        float bestScore = 0f;
        float runningScore = 0f;

        for (int i = 0; i < scannerCount; i++)
        {
            if (scannerActive[i])
            {
                Vector3 lastPos = AIOutliner.waypoint[scanner[i][scanner[i].Count - 1]] - transform.position;
                // Distance is subtracted from the score, so of routes with equal pickups the
                // nearer wins.
                runningScore = -lastPos.magnitude * scorePerMetre;

                for (int j = 0; j < scanner[i].Count; j++)
                {
                    foreach (Pickup pickup in AIOutliner.waypointPickups[scanner[i][j]])
                    {
                        if (soldier.delayedPickup.Contains(pickup))
                            continue;

                        if (pickup.action == Pickup.action_gun)
                            runningScore += clipFactor;
                        else if (pickup.action == Pickup.action_med)
                            runningScore += healthFactor;
                    }
                }


                // Routes scoring 0 or less are never picked; with nothing worth the way the
                // soldier stays put and scans again.
                if (runningScore > bestScore)
                {
                    bestScore = runningScore;
                    bestMatch = i;
                }
            }
        }

        if (bestMatch != -1)
        {
            follow.Clear();
            follow.AddRange(scanner[bestMatch]);
        }

        scanning = false;
        scanSteps = 0;
        pathTime = 0f;

        for (int i = 0; i < scannerCount; i++)
        {
            scanner[i].Clear();
            scannerActive[i] = false;
            scannerDeadend[i] = false;
        }
        scanTime = 0;
    }

    // find my current position in the waypoint list
    int MyPos()
    {
        if (posCheckDelay > 0f)
        {
            if (curWaypoint < 0 || curWaypoint >= AIOutliner.waypoint.Count)
                return -1;
            return curWaypoint;
        }
        posCheckDelay = posCheckInterval; // next time look for my current position

        int nearest = -1;
        // Only waypoints within about 316m (99999 = 316²) and in sight can be picked; if none
        // qualify, -1 means no current waypoint.
        float nearestSqr = 99999;

        for (int i = 0; i < AIOutliner.waypoint.Count; i++)
        {
            float p = (transform.position - AIOutliner.waypoint[i]).sqrMagnitude;
            if (p < nearestSqr && LOS(transform.position, AIOutliner.waypoint[i]))
            {
                nearestSqr = p;
                nearest = i;
            }
        }

        return nearest;
    }

    // check whether there is a clear line of sight between two points

    public static bool LOS(Vector3 p1, Vector3 p2)
    {
        float dist = (p1 - p2).magnitude;


        // Equal points are treated as visible; a zero-length raycast would carry no direction.
        if (dist == 0f)
        {
            return true;
        }

        // Only the block layer blocks sight, so other colliders, such as soldiers, never block
        // LOS.
        if (Physics.Raycast(p1, p2 - p1, dist, 1 << Globals.blockLayer))
        {
            return false;
        }
        return true;
    }

    private void OnDrawGizmosSelected()
    {
        Color pathColour = new Color(0.25f, 1, 0.25f);

        Gizmos.color = pathColour;

        if (curWaypoint >= 0 && follow.Count > 0)
        {
            Vector3 prev = AIOutliner.waypoint[curWaypoint];

            // desired trajectory
            for (int i = 0; i < follow.Count; i++)
            {
                Gizmos.DrawLine(prev, AIOutliner.waypoint[follow[i]]);
                prev = AIOutliner.waypoint[follow[i]];
            }
        }
    }
}
