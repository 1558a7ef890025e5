/*
 * Spawns a pattern's enemies from the object pool as children of this object, one for each name in
 * EnemiesInPattern, over several frames in a coroutine started by Reset. Before the enemies, the
 * movement modifier prefabs for each slot are spawned and tallied by name in
 * AnalyzeMovementModifier. Each enemy at index i then takes modifier i, with a start argument
 * drawn from that tally. The enemy list and the tallies are static, so every pattern instance
 * shares them and each Reset clears what an earlier one held. RemoveEnemy despawns the pattern
 * once the shared list is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyPatternScript : MonoBehaviour {
    /// <summary>
    /// Tally kept for each modifier name: how many modifiers carry that name, and the running start
    /// argument handed to the next one.
    /// </summary>
    public struct MovementModifierData {
        public string Name;
        public float currentStartArgument;
        public int countOfModifiersInPattern;
        /// <summary>
        /// float.MinValue marks the start argument as unset; the lookup replaces any value below
        /// -100 with argumentMin.
        /// </summary>
        public static MovementModifierData DefaultValue() {
            MovementModifierData data;
            data.Name = string.Empty;
            data.currentStartArgument = float.MinValue;
            data.countOfModifiersInPattern = 0;
            return data;
        }
    };
    public float PatternWidth;
    public List<string> EnemiesInPattern;
    public List<Vector2> EnemyStartPositions;
    public bool SpawnOnScreen;
    public bool StopWhenAppear;
    /// <summary>
    /// These arrays are indexed by enemy; an enemy whose index is past an array's length keeps the
    /// default for that value.
    /// </summary>
    [SerializeField]
    int[] ExtraHp;
    [SerializeField]
    int[] ExtraDmg;
    [SerializeField]
    float[] EnemiesSpeed;
    [SerializeField]
    bool[] bunchOfRockets;
    [SerializeField]
    GameObject[] MoveModifiers;
    static List<EnemyScript> enemies;
    static EnemyScript enemyScript;
    static GameObject enemyObj;
    static List<MovementModifierData> movementModifiersData;
    static List<GameObject> movementModifiersObjects;
    /// <summary>
    /// Returns the shared static list itself, so callers see later changes to it.
    /// </summary>
    public List<EnemyScript> GetAliveEnemies() {
        return enemies;
    }
    public void RemoveEnemy(EnemyScript enemy) {
        enemies.Remove(enemy);
        if (enemies.Count == 0) {
            QuickPool.ObjectsPool.Despawn(gameObject);
            SpecialEffectsHelper.generator.OnPatternDead();
        }
    }

    public void Reset(bool isTutor, bool enemyAnouncement = false) {
        StartCoroutine(SpawnPatternContent(isTutor, enemyAnouncement));
    }

    /// <summary>
    /// Modifiers are spawned and tallied first, then the enemies; a failed spawn aborts and
    /// despawns everything made so far.
    /// </summary>
    IEnumerator SpawnPatternContent(bool isTutor, bool enemyAnouncement = false) {
        if (enemies == null) {
            enemies = new List<EnemyScript>();
        }
        enemies.Clear();
        // Announcement spawns skip modifiers entirely; their list starts empty, so a failed
        // announcement despawns no modifier of an earlier spawn.
        movementModifiersObjects = new List<GameObject>();
        if (!enemyAnouncement) {
            movementModifiersData = new List<MovementModifierData>();
            for(int i = 0; i < MoveModifiers.Length; i++) {
                // The cast to object compares against a real null and skips Unity's overloaded
                // equality, which also reports destroyed objects as null.
                if ((object)MoveModifiers[i] == null) {
                    movementModifiersObjects.Add(null);
                } else {
                    movementModifiersObjects.Add(QuickPool.ObjectsPool.Spawn(MoveModifiers[i], Vector3.zero, Quaternion.identity));
                    yield return new WaitForSeconds(0.02f);
                }
            }
            // Tallying runs only after every modifier exists, so the counts cover the whole
            // pattern before any start argument is handed out.
            AnalyzeMovementModifier();
        }

            for(int i = 0; i < EnemiesInPattern.Count; i ++) {
            // The pool key adds the zone, e.g. name "A" with zoneIdx 2 gives "A_Zone3".
            enemyObj = QuickPool.ObjectsPool.Spawn(EnemiesInPattern[i] + "_Zone" + (LevelsLibrary.zoneIdx + 1), Vector3.zero, Quaternion.identity);
            if ((object)enemyObj == null) {
                Debug.Log("Pattern " + name + " could not spawn " + EnemiesInPattern[i] + "_Zone" + (LevelsLibrary.zoneIdx + 1));
                SpecialEffectsHelper.generator.FaildToSpawnPattern();
                DespawnSelf();
                yield break;
            }
            enemyObj.transform.parent = transform;
            enemyObj.transform.localPosition = EnemyStartPositions[i];
            enemyScript = enemyObj.GetComponent<EnemyScript>();
            enemyScript.AnouncementEnemy = enemyAnouncement;
            // Announcement enemies are stopped in place and get no stats or modifier, and there is
            // no wait between them.
            if (enemyAnouncement) {
                enemyObj.GetComponent<MoveEnemyScript>().Stop(false);
                enemies.Add(enemyScript);
            }
            else {
                // HP is the level base plus any extra for this slot, e.g. base 10 with ExtraHp[i]
                // 5 gives 15.
                enemyScript.HP = LevelsLibrary.enemyHP;
                if (ExtraHp.Length > i) {
                    enemyScript.HP += ExtraHp[i];
                }
                enemyScript.Dmg = LevelsLibrary.enemyDmg;
                if (ExtraDmg.Length > i) {
                    enemyScript.Dmg += ExtraDmg[i];
                }
                if (EnemiesSpeed.Length > i) {
                    enemyScript.SetSpeed(EnemiesSpeed[i]);
                }
                if(bunchOfRockets.Length > i) {
                    enemyScript.isBunchOfRockets = bunchOfRockets[i];
                }
                // The modifier is parented to the enemy so it moves with it.
                if (movementModifiersObjects.Count > i && movementModifiersObjects[i] != null) {
                    BaseMovementModifier modifier = movementModifiersObjects[i].GetComponent<BaseMovementModifier>();
                    modifier.startArgument = GetYMoveStartArgumentForMovementModifierByName(modifier.name, modifier.shouldIncreaseStartArgument, modifier.shouldOppositeStartArgument, modifier.sameStartArgument, modifier.MinArgument, modifier.MaxArgument, modifier.DoNotCountEnemies);
                    movementModifiersObjects[i].transform.parent = enemyObj.transform;
                    enemyScript.MovementModifier = movementModifiersObjects[i];
                }
                // Passes true only when this slot has positive extra HP.
                enemyScript.ResetEnemy(ExtraHp.Length > i && ExtraHp[i] > 0);
                enemies.Add(enemyScript);
                
                // On-screen or tutorial spawns are spaced 0.07 s apart, others 0.01 s.
                if (SpawnOnScreen || isTutor) {
                    yield return new WaitForSeconds(0.07f);
                }
                else {
                    yield return new WaitForSeconds(0.01f);
                }
            }
        }
        if (!enemyAnouncement) {
            // The list is empty only when EnemiesInPattern is empty; the generator is told of the
            // spawn either way, and only the last enemy gets StopWhenAppear.
            if(enemies.Count <= 0) {
                DespawnSelf();
            }
            else {
                enemies[enemies.Count - 1].ShoudStopPatternWhenAppearOnScreen = StopWhenAppear;
            }
            SpecialEffectsHelper.generator.OnEnemyPatternSpawned(isTutor);
        }
        yield return null;
    }

    /// <summary>
    /// Each modifier is unparented before its despawn, so it is no longer a child of an enemy being
    /// despawned.
    /// </summary>
    void DespawnSelf() {
        for (int i = 0; i < movementModifiersObjects.Count; i++) {
            if ((object)movementModifiersObjects[i] != null) {
                movementModifiersObjects[i].transform.parent = null;
                QuickPool.ObjectsPool.Despawn(movementModifiersObjects[i]);
            }
        }

        for (int i = 0; i < enemies.Count; i++) {
            QuickPool.ObjectsPool.Despawn(enemies[i].gameObject);
        }
        QuickPool.ObjectsPool.Despawn(gameObject);
    }

    /// <summary>
    /// Announcement spawns create no modifiers, so only the enemies and the pattern are despawned.
    /// </summary>
    public void DespawnAnauncementPattern() {
        for (int i = 0; i < enemies.Count; i++) {
            QuickPool.ObjectsPool.Despawn(enemies[i].gameObject);
        }
        QuickPool.ObjectsPool.Despawn(gameObject);
    }

    /// <summary>
    /// For each modifier, raises the count on every existing entry of that name, then appends a new
    /// entry with count 1. For example, two modifiers named M give [M:2, M:1]. Lookups then use the
    /// first entry, with count 2.
    /// </summary>
    public void AnalyzeMovementModifier() {
        for (int m = 0; m < movementModifiersObjects.Count; m++) {
            if ((object)movementModifiersObjects[m] == null) {
                continue;
            }
            BaseMovementModifier modifier = movementModifiersObjects[m].GetComponent<BaseMovementModifier>();
            for (int i = 0; i < movementModifiersData.Count; i++) {
                if (movementModifiersData[i].Name.Equals(modifier.name)) {
                    MovementModifierData _data = movementModifiersData[i];
                    _data.countOfModifiersInPattern ++;
                    movementModifiersData[i] = _data;
                }
            }
            MovementModifierData data = MovementModifierData.DefaultValue();
            data.Name = modifier.name;
            data.countOfModifiersInPattern = 1;
            data.currentStartArgument = modifier.startArgument;
            movementModifiersData.Add(data);
        }
    }

    /// <summary>
    /// Returns the current value of the first entry matching Name, or argumentMin if none matches,
    /// then advances that entry. Smooth increment wins over the other modes and adds
    /// argumentMax/(count - dontCount): min 0, max 1, count 4 and dontCount 0 give 0, 0.25, 0.5,
    /// 0.75. Opposite switches to max when the value is within 0.1 of min, and to min otherwise.
    /// Same leaves the value unchanged.
    /// </summary>
    float GetYMoveStartArgumentForMovementModifierByName(string Name, bool isSmoothIncrement, bool isOpposite, bool isSame, float argumentMin, float argumentMax, int dontCount) {
        float result = argumentMin;
        for (int i = 0; i < movementModifiersData.Count; i++) {
            if (movementModifiersData[i].Name.Equals(Name)) {
                MovementModifierData data = movementModifiersData[i];
                if (data.currentStartArgument < -100.0f) {
                    data.currentStartArgument = argumentMin;
                }
                result = data.currentStartArgument;
                if (isSmoothIncrement) {
                    data.currentStartArgument += argumentMax / (data.countOfModifiersInPattern - dontCount);
                    movementModifiersData[i] = data;
                }
                else if (isSame) {
                    result = data.currentStartArgument;
                }
                else if (isOpposite) {
                    if (data.currentStartArgument < argumentMin + 0.1f) {
                        data.currentStartArgument = argumentMax;
                    }
                    else {
                        data.currentStartArgument = argumentMin;
                    }
                    movementModifiersData[i] = data;
                }
                return result;
            }
        }
        return result;
    }
    
    /// <summary>
    /// Forwards the stop to every enemy in the shared list.
    /// </summary>
    public void StopXMovement() {
        for (int i = 0; i < enemies.Count; i++) {
            enemies[i].StopXMovement();
        }
    }
}
