/*
 * Builds and drives a player made of grid blocks. At start it spawns the core shape. The body
 * turns with the mouse and moves under keyboard or controller input. Enemy shapes that come close
 * are snapped onto the player's grid and copied in as armor blocks. Each block is tracked three
 * ways: by float position (Shape), by GameObject (BlockGo) and by rounded grid cell
 * (BlockRecords). AddBlock and RemoveBlock keep the three in step. PlayerBlock trigger callbacks
 * fill a contact queue that Update drains through Collision. After each attachment or hit, Refresh
 * clears filled 3x3 armor areas and drops blocks cut off from cell (0,0).
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Solretor;
using Solretor.Events;

public class Player : Character, EventListener<GameEvent> {

    /// <summary>
    /// Chooses which own blocks minDist measures from. XP keeps keys with x above center.x - 0.2,
    /// and XN keeps keys with x at most center.x + 0.2. YP and YN do the same on y, so blocks
    /// within 0.2 of center count for both directions.
    /// </summary>
    private enum LoopingMode{
        XP, XN, YP, YN
    }
    public GameObject CorePrefab, ArmorPrefab, PlayerBulletPrefab;
    /// <summary>
    /// Maps each block's local 2D position, exactly as passed to AddBlock, to its GameObject. Its
    /// keys also feed the center average and the attachment search in Collision.
    /// </summary>
    public Dictionary<Vector2, GameObject> Shape;
    /// <summary>
    /// Reverse of Shape, so a block's GameObject (as PlayerBlock holds) can find its 2D position
    /// for removal.
    /// </summary>
    public Dictionary<GameObject, Vector2> BlockGo;
    /// <summary>
    /// Holds the same blocks keyed by rounded grid cell. Used for the neighbour tests in Refresh,
    /// the connectivity flood fill and RemoveBlock.
    /// </summary>
    private Dictionary<Vector2Int, GameObject> BlockRecords;
    /// <summary>
    /// Enemies touching any block during the physics step. The set keeps one entry per enemy, and
    /// Update handles and clears it every frame.
    /// </summary>
    private HashSet<GameObject> collisionQueue;
    /// <summary>
    /// Mean of the Shape keys, recomputed every Update. minDist uses it to decide which side's
    /// blocks to measure from.
    /// </summary>
    private Vector2 center;
    private Vector3 targetPos;
    /// <summary>
    /// Starts false and is switched by OnEvent or SetMovement. handleMovement does nothing while it
    /// is false.
    /// </summary>
    private bool movementEnabled;
    public readonly float BulletTimeFraction = 0.5f;
    // Parameters
    [SerializeField] 
    private float Speed = 10f;
    /// <summary>
    /// Mouse x from the previous frame. The per-frame difference drives yaw.
    /// </summary>
    private float mouseXPrev;
    /// <summary>
    /// Accumulated yaw in degrees, starting at 90. Update re-applies it each frame after resetting
    /// the base rotation.
    /// </summary>
    private float Rotation;
    private ObjectPoolManager poolManager;
    public bool boss;

    // Singleton pattern
    private static Player _instance;
    /// <summary>
    /// Guards the lookup-or-create sequence in Instance.
    /// </summary>
    private static object _lock = new object();
    /// <summary>
    /// Once true, Instance logs a warning and returns null instead of searching or creating.
    /// </summary>
    private static bool applicationIsQuitting = false;
    /// <summary>
    /// When Unity quits, it destroys objects in a random order.
    /// In principle, a Singleton is only destroyed when application quits.
    /// If any script calls Instance after it have been destroyed, 
    ///   it will create a buggy ghost object that will stay on the Editor scene
    ///   even after stopping playing the Application. 
    /// Read more: https://docs.unity3d.com/Manual/DevelopmentCheatSheet.html#creating-singletons
    /// </summary>

    public static Player Instance {
        // Returns the cached instance, otherwise the first Player found in the scene. If several
        // exist, it logs an error and keeps the first. If none exist, it creates a new GameObject
        // carrying a Player and marks it to survive scene loads.
        get {
            if (applicationIsQuitting) {
                Debug.LogWarning("[Singleton] Instance '" + typeof(Player) +
                    "' already destroyed on application quit. Won't create again - returning null.");
                return null;
            }

            lock(_lock) {
                if (_instance == null) {
                    _instance = (Player) FindObjectOfType(typeof(Player)); // Find an prefab instance
                    if (FindObjectsOfType(typeof(Player)).Length > 1) { // If multiple are present, exit!
                        Debug.LogError("[Singleton] Something went really wrong  " +
                                   " - there should never be more than 1 singleton!" +
                                   " Assigning singleton to the first instance.");
                        return _instance;
                    }
                    if (_instance == null){ // If there is none, create one.
                        GameObject newInstance = new GameObject();
                        _instance = newInstance.AddComponent<Player>();
                        newInstance.name = "(singleton) " + typeof(Player).ToString();
                        DontDestroyOnLoad(newInstance);
                        Debug.Log("[Singleton] An instance of " + typeof(Player) + 
                                  " is needed in the scene, so '" + newInstance +
                                  "' was created with DontDestroyOnLoad.");
                    }   
                }
                return _instance;
            }
        }
    }
    
    /// <summary>
    /// Runs for any destroyed Player, not only at quit, so from then on Instance returns null. It
    /// also stops listening for game events.
    /// </summary>
    public void OnDestroy(){
        applicationIsQuitting = true;
        this.EventStopListening();
    }

    /// <summary>
    /// The three block maps must exist before AddBlock runs, so they are created first. Each
    /// position from Tetromino.Create(1, true) then gets a core block.
    /// </summary>
    private void Start(){
        movementEnabled = false;
        mouseXPrev = Input.mousePosition.x;
        Rotation = 90;
        poolManager = Singleton<ObjectPoolManager>.Instance;
        collisionQueue = new HashSet<GameObject>();
        Dictionary<Vector2, Tetromino.BlockType> coreData = Tetromino.Create(1, true);
        BlockGo = new Dictionary<GameObject, Vector2>();
        Shape = new Dictionary<Vector2, GameObject>();
        BlockRecords = new Dictionary<Vector2Int, GameObject>();
        foreach (KeyValuePair<Vector2, Tetromino.BlockType> kvp in coreData){
            AddBlock(kvp.Key, CorePrefab);
        }
        center = new Vector2(0, 0);
        targetPos = transform.position;
        movementEnabled = false;
        this.EventStartListening();
    }

    private void Update(){
        foreach(Vector2Int t in BlockRecords.Keys){
            Debug.DrawLine(AntiProject(t), transform.position, Color.white, 0.01f);
        }
        // Contacts are gathered by trigger callbacks during physics and handled here once each.
        // After clearing, a contact that persists must be queued again by the next callback.
        foreach (GameObject enemy in collisionQueue){
            Collision(enemy);
        }
        collisionQueue.Clear();
        handleMovement();
        // Resets to a fixed base orientation (180 degrees about x) every frame, then applies the
        // accumulated yaw. This makes Rotation an absolute angle rather than a per-frame step.
        transform.rotation = new Quaternion(1, 0, 0, 0);
        float mouseX = Input.mousePosition.x;
        // Yaw changes by 20 * deltaTime degrees per pixel of mouse movement. For example, moving
        // 10 pixels right in a 0.02 s frame lowers Rotation by 4 degrees.
        Rotation -= 20f * Time.deltaTime * (mouseX - mouseXPrev);
        transform.Rotate(Vector3.up, Rotation);
        mouseXPrev = mouseX;
        // getting the center
        float maxM = 0;
        // For a shape at (0,0), (1,0), (2,0), (1,1) the sum is (4,1), so center becomes (1, 0.25).
        center = Vector2.zero;
        foreach (KeyValuePair<Vector2, GameObject> kvp in Shape){
            float magnitude = kvp.Key.magnitude;
            if (magnitude > maxM){
                maxM = magnitude;
            }
            center += kvp.Key;
        }
        center /= Shape.Count;
    }

    /// <summary>
    /// Considers only own blocks on the side picked by l. It finds the own-block/enemy-block pair
    /// with the smallest world distance. It returns that distance with the enemy block's projected
    /// position minus the own block's key. If no pair is examined, the result is (0,0) with the
    /// 500000 starting distance, above every threshold Collision tests.
    /// </summary>
    private KeyValuePair<Vector2, float> minDist(Dictionary<GameObject, Vector2>.KeyCollection blocks, LoopingMode l){
        float dist = 500000f;
        Vector2 ret = new Vector2(0, 0);
        foreach (KeyValuePair<Vector2, GameObject> kvp in Shape){
            Vector3 pos = kvp.Value.transform.position;
            if ((l == LoopingMode.XP && kvp.Key.x <= center.x-0.2) ||
                (l == LoopingMode.YP && kvp.Key.y <= center.y-0.2) ||
                (l == LoopingMode.XN && kvp.Key.x > center.x+0.2) ||
                (l == LoopingMode.YN && kvp.Key.y > center.y+0.2)) continue;
            foreach (GameObject block in blocks){
                Vector3 position = block.transform.position;
                float blockDist = Vector3.Distance(position, pos);
                if (blockDist < dist){
                    dist = blockDist;
                    ret = Project(position) - kvp.Key;
                }
            }
        }
        return new KeyValuePair<Vector2, float>(ret, dist);

        
    }
    /// <summary> 
    ///  Takes in point in 3D space and gives back its 2D representation
    /// </summary>
    /// <param name="l">Global position that is transformed to local position</param>
    /// <returns>Projected 2D position. The positional relation is same as the blocks'</returns>
    /// 
    public Vector2 Project(Vector3 l){
        // Takes the offset from the player and rotates it by the negative yaw, giving a position
        // in the player's turning frame. The height is dropped.
        Vector3 pos = l - transform.position;
        float angle = -transform.eulerAngles.y;
        pos = Quaternion.Euler(0, angle, 0) * pos;
        return new Vector2(pos.x, pos.z);
    }

        /// <summary> 
        ///  Takes in point in 2D and gives back its 3D representation
        /// </summary>
        /// <param name="l">Local position that is transformed to global position with some z coordinate (Anti-project)</param>
        /// <returns>Projected 3D position</returns>
        /// 
    public Vector3 AntiProject(Vector2 l){
        // Mirrors x and rotates in the 2D plane before lifting into x and z. SnapToGrid mirrors x
        // the same way before returning the cells that reach the Vector2Int overload.
        l.x = -l.x;
        float angle = transform.rotation.eulerAngles.y;
        l = Quaternion.Euler(0, 0, -angle) * l;
        return transform.position + new Vector3(l.x, 0, l.y);
    }

    /// <summary>
    /// Grid-cell version with the same mirroring and rotation as the Vector2 overload.
    /// </summary>
    public Vector3 AntiProject(Vector2Int i){
        Vector2 l = new Vector2(i.x, i.y);
        l.x = -l.x;
        float angle = transform.rotation.eulerAngles.y;
        l = Quaternion.Euler(0, 0, -angle) * l;
        return transform.position + new Vector3(l.x, 0, l.y);
    }

    /// <summary>
    /// Applies VirtualSnapRotation to the target, keeping only yaw. Each call with fraction below 1
    /// closes that share of the remaining gap.
    /// </summary>
    public void SnapRotation(GameObject target, float fraction){
        target.transform.eulerAngles = new Vector3(0, VirtualSnapRotation(target, fraction), 0);
    }
    /// <summary>
    /// Finds the yaw that lines the target up with the player's 90-degree grid. It returns the
    /// target's yaw moved that fraction of the way there, changing nothing. Example: player at 10
    /// and target at 70 differ by 0.67 quarter turns, which rounds to 1, so the goal is 100.
    /// Fraction 0.2 returns 76; fraction 1 returns 100.
    /// </summary>
    public float VirtualSnapRotation(GameObject target, float fraction){
        float angleDiff = target.transform.eulerAngles.y - transform.eulerAngles.y;
        angleDiff /= 90;
        angleDiff = Mathf.Round(angleDiff) * 90 + transform.eulerAngles.y;
        return target.transform.eulerAngles.y + (angleDiff - target.transform.eulerAngles.y) * fraction;
    }

    /// <summary>
    /// Converts the SnapToGrid cells back into world points around the player.
    /// </summary>
    public Vector3[] SnapToGridAntiProjected(GameObject target){
        Vector2Int[] ints = SnapToGrid(target);
        Vector3[] ret = new Vector3[ints.Length];
        for (int i = 0; i < ints.Length; i++){
            ret[i] = AntiProject(ints[i]);
        }
        return ret;
    }

    /// <summary>
    /// Predicts which player grid cells the enemy's blocks would fill once its yaw is snapped. The
    /// first block's projected position is rounded, and that rounding offset is added to every
    /// block. This puts the first block exactly on a cell while keeping the shape's layout; x is
    /// then mirrored and each value rounded. Example: first block at (2.3, -0.6) gives offset
    /// (-0.3, -0.4) for all blocks. The target needs an Enemy with a non-empty Shape, since First()
    /// is taken.
    /// </summary>
    public Vector2Int[] SnapToGrid(GameObject target){
        Enemy enemy = target.GetComponent<Enemy>();
        Vector3 position = target.transform.position;
        // Uses the fully snapped yaw (fraction 1), even if the enemy has only been turned part of
        // the way.
        float angle = VirtualSnapRotation(target, 1.0f);
        int shapeSize = enemy.Shape.Count;
        Vector2Int[] ret = new Vector2Int[shapeSize];
        Vector3 pos = position + Quaternion.Euler(0, -angle, 0) * enemy.Shape.Keys.First();
        Vector2 first = Project(pos);
        Vector2 integerRound = new Vector2(Mathf.Round(first.x), Mathf.Round(first.y));
        Vector2 dist = integerRound - first;
        byte i = 0;
        foreach (KeyValuePair<Vector2, GameObject> kvp in enemy.Shape){
            Vector2 key = kvp.Key;
            key = Quaternion.Euler(0, 0, -angle) * key;
            Vector3 nextPos = position + new Vector3(key.x, 0, key.y);
            Vector2 shifted = Project(nextPos) + dist;
            shifted.x = -shifted.x;
            ret[i++] = new Vector2Int(Mathf.RoundToInt(shifted.x), Mathf.RoundToInt(shifted.y));
        } 
        return ret;
    }
    public bool HasBlock(Vector2Int v){
        return BlockRecords.ContainsKey(v);
    }
    /// <summary>
    /// Scores and clears filled 3x3 areas, then drops blocks cut off from cell (0,0). A block
    /// counts as surrounded when all eight neighbours exist, and its whole 3x3 goes into the scores
    /// set. Overlapping areas are therefore counted once, while numSurroundedBlocks counts each
    /// centre. Example: a solid 3-by-4 patch has two centres, giving 12 scored cells and a
    /// multiplier of 2.
    /// </summary>
    public void Refresh(){
        HashSet<Vector2Int> scores = new HashSet<Vector2Int>();
        int numSurroundedBlocks = 0;
        foreach (Vector2Int block in BlockRecords.Keys){
            Vector2Int b1 = block + new Vector2Int(-1,  1);
            Vector2Int b2 = block + new Vector2Int( 1,  1);
            Vector2Int c1 = block + new Vector2Int( 0,  1);
            Vector2Int c2 = block + new Vector2Int( 0, -1);
            Vector2Int d1 = block + new Vector2Int(-1,  0);
            Vector2Int d2 = block + new Vector2Int( 1,  0);
            Vector2Int e1 = block + new Vector2Int(-1, -1);
            Vector2Int e2 = block + new Vector2Int( 1, -1);
            if (HasBlock(b1) && HasBlock(b2) &&
                HasBlock(c1) && HasBlock(d1) &&
                HasBlock(d2) && HasBlock(e1) &&
                HasBlock(e2) && HasBlock(c2)){
                scores.Add(block);
                scores.Add(b1);
                scores.Add(b2);
                scores.Add(c1);
                scores.Add(d1);
                scores.Add(d2);
                scores.Add(e1);
                scores.Add(e2);
                scores.Add(c2);
                numSurroundedBlocks++;
            }
        }
        Score(scores.Count, numSurroundedBlocks);
        foreach(Vector2Int t in scores){
            // Only armor blocks leave. Other cells in the area still count toward the score but
            // stay.
            if (BlockRecords[t].tag == "PlayerArmorBlock"){
                var pointToFire = BlockRecords[t].transform.position;
                pointToFire.y = 0;
                // Blocks fly outward at three times their offset from the player (height set to 0)
                // divided by a random 1 to 2. A block 4 units away launches at 6 to 12 units.
                var forceVector = (pointToFire - transform.position) / Random.Range(1f, 2f) * 3;
                FireBullet(pointToFire, forceVector);
                FancyExplosion(BlockRecords[t].transform.position, numSurroundedBlocks);
                RemoveBlock(t);
            }
        }
        // Runs after the area removal, so blocks stranded by it are dropped too.
        Dictionary<Vector2Int, GameObject> disconnected = CheckDisconnected();
        foreach (Vector2Int t in disconnected.Keys){
            var pointToFire = BlockRecords[t].transform.position;
            pointToFire.y = 0;
            var forceVector = (pointToFire - transform.position) / Random.Range(1f, 2f) * 3;
            FireBullet(pointToFire, forceVector);
            RemoveBlock(t);
        }
    }
    /// <summary>
    /// Copies BlockRecords and flood-fills the copy from cell (0,0) through the four side
    /// neighbours; whatever remains is unreachable. If (0,0) itself is empty, every block is
    /// returned.
    /// </summary>
    public Dictionary<Vector2Int, GameObject> CheckDisconnected(){
        Dictionary<Vector2Int, GameObject> ret = new Dictionary<Vector2Int, GameObject>(BlockRecords);
        check(new Vector2Int(0, 0), ret);
        return ret;
    }
    /// <summary>
    /// Recursive, so call depth grows with the length of a connected chain of blocks.
    /// </summary>
    private void check(Vector2Int current, Dictionary<Vector2Int, GameObject> remaining){
        if (remaining.ContainsKey(current)){
            remaining.Remove(current);
            check(new Vector2Int(current.x+1, current.y), remaining);
            check(new Vector2Int(current.x-1, current.y), remaining);
            check(new Vector2Int(current.x, current.y+1), remaining);
            check(new Vector2Int(current.x, current.y-1), remaining);
        }
    }
    /// <summary>
    /// Called from PlayerBlock trigger callbacks. The set ignores repeats of the same enemy within
    /// a frame.
    /// </summary>
    public void AddToCollisionQueue(GameObject other){
        collisionQueue.Add(other);
    }
    public void RemoveFromCollisionQueue(GameObject other){
        collisionQueue.Remove(other);
    }
    // Handles the event when enemy block collide with the player (less safety)
    private void Collision(GameObject other){
        // A queued enemy may have been destroyed since it was queued, which ends the call here.
        // Otherwise the dominant axis of the enemy's projected position picks the facing side.
        // Under a distance of 3 the enemy turns 20% toward the grid. Under 1.7 it is hidden,
        // copied in as armor beside the shape, destroyed, and followed by Refresh.
        if (other == null){
            return;
        }
        Enemy e = other.GetComponent<Enemy>();
        Vector2 otherProject = Project(other.transform.position);
        Dictionary<GameObject, Vector2>.KeyCollection enemyB = e.BlockGo.Keys;
        float distUsed;
        Vector3 differenceUsed = new Vector3(0, 0, 0);
        // Example: an enemy projected at (-4, 1) has the larger |x| with x below 0, so XP is used.
        if (Mathf.Abs(otherProject.x) > Mathf.Abs(otherProject.y)){
            if (otherProject.x < 0){
                distUsed = minDist(enemyB, LoopingMode.XP).Value;
                differenceUsed = minDist(enemyB, LoopingMode.XP).Key;
            }
            else{
                distUsed = minDist(enemyB, LoopingMode.XN).Value;
                differenceUsed = minDist(enemyB, LoopingMode.XN).Key;
            }
        }
        else{
            if (otherProject.y > 0){
                distUsed = minDist(enemyB, LoopingMode.YP).Value;
                differenceUsed = minDist(enemyB, LoopingMode.YP).Key;
            }
            else{
                distUsed = minDist(enemyB, LoopingMode.YN).Value;
                differenceUsed = minDist(enemyB, LoopingMode.YN).Key;
            }
        }
        if (distUsed < 3) {
            SnapRotation(other, 0.2f);
            // snapToGrid for new blocks
            Vector2Int[] shapeProj = SnapToGrid(other);
            if (distUsed < 1.7){
                // Fancy snapping bit
                FancySnapping(other);
                SnapRotation(other, 1.0f);
                other.gameObject.SetActive(false);
                // separate shape move
                float minX = 5000;
                float minY = 5000;
                // Each pass pairs incoming cells with own blocks. Pairs in the same rounded column
                // set minY, the smallest signed y gap; pairs in the same rounded row set minX.
                // Example: own (3,0) and incoming (6,0) share a row, giving minX = -3. The loop
                // ends once either value is at most 20. Otherwise every incoming x steps one unit
                // toward zero and the search repeats.
                while (true){
                    foreach (Vector2Int blk in shapeProj){
                        foreach (Vector2 projMine in Shape.Keys){
                            if (Mathf.Round(projMine.x) == Mathf.Round(blk.x)){
                                Debug.DrawLine(AntiProject(projMine), AntiProject(blk), Color.red);
                                float diff = projMine.y - blk.y;
                                if (Mathf.Abs(diff) < Mathf.Abs(minY)){
                                    minY = diff;
                                }
                            }
                            if (Mathf.Round(projMine.y) == Mathf.Round(blk.y)){
                                Debug.DrawLine(AntiProject(projMine), AntiProject(blk), Color.yellow);
                                float diff = projMine.x - blk.x;
                                if (Mathf.Abs(diff) < Mathf.Abs(minX)){
                                    minX = diff;
                                }
                            }
                        }
                    }
                    if (minX <= 20 || minY <= 20){
                        break;
                    }
                    else {
                        for (int i = 0; i < shapeProj.Length; i++){
                            shapeProj[i].x -= shapeProj[i].x/Mathf.Abs(shapeProj[i].x);
                        }
                    }
                    }        
                // Pulls each gap back by one so incoming cells stop beside the own block, not on
                // it. A minX of -3 becomes -2, moving x=6 to 4, next to the block at 3.
                minX -= Mathf.Sign(minX);
                minY -= Mathf.Sign(minY);
                foreach (Vector2 s in shapeProj){
                    Debug.DrawLine(AntiProject(s), AntiProject(s)+new Vector3(0, 1, 0));
                    Debug.DrawLine(AntiProject(s)+new Vector3(0, 1, 0), AntiProject(s+new Vector2(0, minY))+new Vector3(0, 1, 0), Color.red);
                    Debug.DrawLine(AntiProject(s)+new Vector3(0, 1, 0), AntiProject(s+new Vector2(minX, 0))+new Vector3(0, 1, 0), Color.yellow);
                }
                // follow the direction with less distance to travel
                if (Mathf.Abs(minX) < Mathf.Abs(minY)){
                    foreach (Vector2 s in shapeProj){
                        Vector2 tmp = s;
                        Debug.DrawLine(AntiProject(tmp), AntiProject(tmp)+new Vector3(0, 999, 0), Color.yellow, 0.01f);
                        tmp.x += minX;
                        Debug.DrawLine(AntiProject(tmp), AntiProject(tmp)+new Vector3(0, 999, 0), Color.white, 0.01f);
                        // AddBlock skips a position already in Shape, so overlapping cells add
                        // nothing.
                        AddBlock(tmp, ArmorPrefab);
                    }
                }
                else{
                    foreach (Vector2 s in shapeProj){
                        Vector2 tmp = s;
                        Debug.DrawLine(AntiProject(tmp), AntiProject(tmp)+new Vector3(0, 999, 0), Color.red, 0.01f);
                        tmp.y += minY;
                        Debug.DrawLine(AntiProject(tmp), AntiProject(tmp)+new Vector3(0, 999, 0), Color.white, 0.01f);
                        AddBlock(tmp, ArmorPrefab);
                    }
                }
                // Removes the enemy after its blocks have been copied. Refresh then scores any
                // areas the new armor completed.
                e.DestroyAll();
                Refresh();
            }
        }
    }

    private void FancySnapping(GameObject enemy){
    }
    private void Score(int point, int multiplier){
        
    }
    private void FancyExplosion(Vector3 location, int extent){
    }
    /// <summary>
    /// Fires three bullets from one point at 1, 0.75 and 1.25 times the velocity. In each, the
    /// third argument is -0.003 times that bullet's own velocity.
    /// </summary>
    private void FireBullet(Vector3 location, Vector3 velocity){
        Generator.CreatePlayerBullet(location, velocity, -0.003f*velocity);
        Generator.CreatePlayerBullet(location,  0.75f*velocity, -0.00225f*velocity);
        Generator.CreatePlayerBullet(location,  1.25f*velocity, -0.00375f*velocity);
        
    }
    /// <summary>
    /// While mouse button 0 is held, movement comes from the controller buttons; otherwise from the
    /// Horizontal and Vertical axes. The sum is normalized, so speed is Speed units per second in
    /// any direction regardless of axis size. Zero input stays zero.
    /// </summary>
    private void handleMovement(){
        if (movementEnabled){
            var movement = new Vector3(0f,0f,0f);
            if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0)){
                // arduboy controller is rotated (landscape mode)
                movement += ArduboyController.current.GetButton("upArrow") ? Vector3.forward : Vector3.back;
                movement += ArduboyController.current.GetButton("downArrow") ? Vector3.back : Vector3.forward;
                movement += ArduboyController.current.GetButton("leftArrow") ? Vector3.left : Vector3.right;
                movement += ArduboyController.current.GetButton("rightArrow") ? Vector3.right : Vector3.left;

                // rotation
                if (ArduboyController.current.GetButton("aButton")) {
                    // A and B spin at 720 degrees per second, added to the same Rotation the mouse
                    // drives.
                    Rotation -= Time.deltaTime * 720f;
                }
                if (ArduboyController.current.GetButton("bButton")) {
                    Rotation += Time.deltaTime * 720f;
                }
            }
            else{
                movement += Input.GetAxis("Horizontal") * Vector3.right;
                movement += Input.GetAxis("Vertical") * Vector3.forward;
            }
            movement = movement.normalized *Time.deltaTime * Speed;
            transform.position += movement;
        }
        

    }
    /// <summary>
    /// Parents a new block at the given local position with the player's yaw and records it in all
    /// three maps. A position already in Shape adds nothing, but the camera zoom is refreshed on
    /// every call.
    /// </summary>
    public void AddBlock(Vector2 location2D, GameObject prefab){
        var location3D = new Vector3(location2D.x, 0, location2D.y);
        Vector2Int locationInt = new Vector2Int(Mathf.RoundToInt(location2D.x), Mathf.RoundToInt(location2D.y));
        if (!Shape.ContainsKey(location2D)){
            GameObject block = Instantiate(prefab);
            block.transform.SetParent(this.transform);
            block.transform.localPosition = location3D;
            // Set rotation to same as my object
            block.transform.eulerAngles = new Vector3(0, this.transform.eulerAngles.y, 0);
            BlockGo.Add(block, location2D);
            Shape.Add(location2D, block);
            BlockRecords.Add(locationInt, block);
        }
        updateCamera();
    }

    /// <summary>
    /// Counts children that are active in the hierarchy and hands that number to the camera zoom.
    /// </summary>
    private void updateCamera(){
        int childCount = 0;
        for (int i = 0; i < transform.childCount; i++){
            Transform tr = transform.GetChild(i);
            if (tr.gameObject.activeInHierarchy && tr.parent == transform ){
                childCount++;
            }
        }
        Singleton<CameraController>.Instance.UpdateZoom(childCount);
    }

    /// <summary>
    /// The high score rises on every call, even for an empty cell or a core block. The camera count
    /// is taken before the block goes. Core blocks are never removed here. Otherwise the cell is
    /// cleared, a pooled Explosion is placed at the block, the block is destroyed, and its BlockGo
    /// and Shape entries are dropped.
    /// </summary>
    public void RemoveBlock(Vector2Int locationInt){
        GameDataBase<GameData>.current.playerData.highScore++;
        updateCamera();
        if (!BlockRecords.ContainsKey(locationInt)){
            return;
        }
        GameObject blockT = BlockRecords[locationInt];
        if (blockT.tag == "PlayerCoreBlock"){
            return;
        }
        BlockRecords.Remove(locationInt);
        var obj = Singleton<ObjectPoolManager>.Instance.GetPooledObjectByName("Explosion", false);
        obj.transform.position = blockT.transform.position;
        obj.SetActive(true);
        Destroy(blockT);
        if (BlockGo.ContainsKey(blockT)){
            Vector2 key = BlockGo[blockT];
            BlockGo.Remove(blockT);
            if (Shape.ContainsKey(key)){
                Shape.Remove(key);
            }
        }
    }

    public void RemoveBlockFloat(Vector2 location2D){
        // Rounds each coordinate to the nearest cell, so (1.6, -0.4) becomes (2, 0).
        Vector2Int locationInt = new Vector2Int(Mathf.RoundToInt(location2D.x), Mathf.RoundToInt(location2D.y));
        RemoveBlock(locationInt);
    }

    private void resetPlayer(){
        Debug.Log("reset player");
        // Only the position is reset; the blocks stay attached.
        transform.position = Vector3.zero;
    }

    public void SetMovement(bool enabled){
        movementEnabled = enabled;
    }

    public void disableMovement(){
        movementEnabled = false;
    }

    public void enableMovement(){
        movementEnabled = true;
    }

    /// <summary>
    /// GameOver sends the player to the origin and freezes it; GameRetry turns movement back on.
    /// </summary>
    public void OnEvent(GameEvent e){
        if (e.type == GameEvent.Type.GameOver){
            resetPlayer();
            disableMovement();
        }
        else if (e.type == GameEvent.Type.GameRetry){
            enableMovement();
        }
    }
}
