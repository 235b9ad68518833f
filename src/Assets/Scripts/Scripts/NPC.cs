/*
 * Steers a non-player Character on each physics step. In order of priority it heads toward a
 * letter tile, then a target character, then a random navigation point, and writes the result to
 * the inherited targetDirection. Targets are only chosen while the character moves slower than 1.3
 * times the global walk speed; when faster, it drops every target and steers against its own
 * velocity. Line of sight to any candidate uses two parallel raycasts offset sideways by a width
 * that grows with the cube root of bodyscale. A countdown, collisions and touching a letter clear
 * the chosen targets so they are picked afresh.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPC : Character {


    /// <summary>
    /// Stores the name and creates a HUD text entry for it through bl_UHTUtils. The returned object
    /// is kept in hudGo, which ondie reads, so SetShowName must have run before the character dies.
    /// </summary>
    public void SetShowName(string s)
    {
        showName = s;
        HUDTextInfo info = new HUDTextInfo(transform, showName); // Create the info with a string
        info.Color = Color.white; // Set the color
        info.Size = 30; // Set the size
        info.Speed = 0; // not going to use the movement movement (we use the HUD system)
        info.VerticalAceleration = 1; // set the y aceleration for the jump effect
        info.VerticalFactorScale = Random.Range(1.2f, 3f);// set the speed multiplier of effect
        info.Side = bl_Guidance.Up;// set that the HUD will be showing to the player near the player and with offset in z and y axis.
        info.VerticalPositionOffset = 1f;
        info.AnimationSpeed = 0.5f;
        info.ExtraDelayTime = 20000000000f;
        info.FadeSpeed = 0;

        hudGo = bl_UHTUtils.GetHUDText.NewText(info);
    }
    GameObject hudGo;
    /// <summary>
    /// Seconds left until enemy and navigatePoint are dropped. It starts at a random 1 to 3 s,
    /// which staggers NPCs, and afterwards resets to 2.
    /// </summary>
    float coolDown;

    public override void ondie()
    {
        // Only the floating name's text is blanked; the HUD object itself stays.
        hudGo.GetComponent<bl_Text>().m_text = string.Empty;
        base.ondie();
    }

    /// <summary>
    /// Letter tile being steered to. While it stays valid it takes priority over enemy and
    /// navigatePoint.
    /// </summary>
    GameObject letterPoint;
    GameObject navigatePoint;
    GameObject enemy;
    /// <summary>
    /// Scratch list shared by the enemy search and the navigation-point search; each search clears
    /// it before filling it.
    /// </summary>
    List<GameObject> pointsTochoose = new List<GameObject>();

    protected override void Start()
    {
        base.Start();
        coolDown = Random.Range(1f, 3);
    }
    protected override void FixedUpdate()
    {
        // Nothing moves before the round starts, and dead characters skip the base physics step as
        // well.
        if (!global.instance.started)
            return;
        if (!alive)
            return;

        base.FixedUpdate();
        // Every two seconds (the first time after 1 to 3 s) the enemy and navigation point are
        // forgotten, forcing a fresh pick below; letterPoint is kept.
        if (coolDown <= 0)
        {
            enemy = null;
            navigatePoint = null;
            coolDown = 2;
        }
        else
        {
            coolDown -= Time.deltaTime;
        }

        if (enemy != null)
        {
            // A target that died or fell is dropped at once.
            if (!enemy.GetComponent<Character>().alive || enemy.GetComponent<Character>().fall)
            {
                enemy = null;
            }
        }
        if (enemy != null)
        {
            // A single ray along this character's facing direction, as long as the distance to the
            // enemy, is tested against mask 512. Any hit drops the enemy.
            if (Physics.Raycast(transform.position, transform.forward, (enemy.transform.position - transform.position).magnitude, 512))
            {
                enemy = null;
            }
        }
        Vector3 vel = GetComponent<Rigidbody>().velocity;

        // Targets are only chosen below this speed: with walkSpeed 1.5 the limit is 1.95. Above
        // it, the else branch at the end takes over.
        if (vel.magnitude < global.instance.walkSpeed * 1.3f)
        {
            if (letterPoint == null)
            {
                // In study mode, with a 10% chance per step, picks the nearest tile holding any
                // letter that has a clear two-ray line of sight. A closer tile that is blocked
                // does not lower minDistance, so a farther visible one can still win.
                if (PassParameter.playMode.Equals("study") && Random.Range(0f,1f) > 0.9f)
                {
                    float minDistance = 100000000f;
                    foreach (var a in letterManage.instance.letters)
                    {
                        if (a.letter != ' ')
                        {
                            var d = (a.transform.position - transform.position).magnitude;
                            if (d < minDistance)
                            {
                                Vector3 perpendicular = (a.transform.position - transform.position).normalized;
                                // Turns the direction 90 degrees in the ground plane, (x,z) to
                                // (-z,x), keeping y. It then scales it to a quarter of bodyscale's
                                // cube root, so bodyscale 8 gives an offset of 0.5 on each side of
                                // the centre ray.
                                perpendicular = new Vector3(-perpendicular.z, perpendicular.y, perpendicular.x) * Mathf.Pow(bodyscale, 1f/3) / 4;
                                if (
                                    !Physics.Raycast(transform.position + perpendicular, (a.transform.position - transform.position).normalized, (a.transform.position - transform.position).magnitude, 512) &&
                                 !Physics.Raycast(transform.position - perpendicular, (a.transform.position - transform.position).normalized, (a.transform.position - transform.position).magnitude, 512)
                                    )
                                {
                                    minDistance = d;
                                    letterPoint = a.gameObject;
                                }
                                
                            }
                        }
                    }
                }
                // Outside study mode this runs on nearly every step, since the random test only
                // fails on an exact 0. It finds the nearest visible tile holding the character of
                // words[0] at the index getNextChar gives; on -1 no tile is sought.
                if (!PassParameter.playMode.Equals("study") && Random.Range(0f, 1f) > 0)
                {
                    int nextChar = getNextChar(words[0]);
                    if (nextChar != -1)
                    {
                        char c = words[0][nextChar];
                        float minDistance = 100000000f;
                        foreach (var a in letterManage.instance.letters)
                        {
                            if (a.letter == c)
                            {
                                var d = (a.transform.position - transform.position).magnitude;
                                if (d < minDistance)
                                {
                                    Vector3 perpendicular = (a.transform.position - transform.position).normalized;
                                    perpendicular = new Vector3(-perpendicular.z, perpendicular.y, perpendicular.x) * Mathf.Pow(bodyscale, 1f / 3) / 4;
                                    if (
                                        !Physics.Raycast(transform.position + perpendicular, (a.transform.position - transform.position).normalized, (a.transform.position - transform.position).magnitude, 512) &&
                                     !Physics.Raycast(transform.position - perpendicular, (a.transform.position - transform.position).normalized, (a.transform.position - transform.position).magnitude, 512)
                                        )
                                    {
                                        minDistance = d;
                                        letterPoint = a.gameObject;
                                    }
                                }
                            }
                        }
                    }
                    
                }
            }
            if (letterPoint != null)
            {

                // A chosen tile is kept only while it still holds a letter (study) or still holds
                // the character words[0] needs next (challenge). In that case steering goes
                // straight at it and the rest of the step is skipped.
                if (PassParameter.playMode.Equals("study"))
                {
                    if (letterPoint.GetComponent<letterScript>().letter != ' ')
                    {
                        Vector3 v = letterPoint.transform.position - transform.position;
                        Debug.Log("letterPoint");
                        // Left unnormalized, unlike the enemy and navigation directions set below.
                        targetDirection = new Vector2(v.x, v.z);
                        return;
                    }
                    else
                    {
                        letterPoint = null;
                    }
                }
                else if (PassParameter.playMode.Equals("challenge"))
                {
                    int nextChar = getNextChar(words[0]);
                    letterScript ls = letterPoint.GetComponent<letterScript>();
                    if (nextChar != -1 && letterPoint.GetComponent<letterScript>().letter == words[0][nextChar])
                    {
                        Vector3 v = letterPoint.transform.position - transform.position;
                        targetDirection = new Vector2(v.x, v.z);
                        return;
                    }
                    else
                    {
                        letterPoint = null;
                    }
                }
                
            }
            


            // Scans living, standing characters within roi that are in clear sight. All of them go
            // into pointsTochoose, and the nearest one with a smaller bodyscale is remembered
            // separately.
            if (enemy == null && navigatePoint == null)
            {
                pointsTochoose.Clear();
                Character smallest = null;
                float mini = 1000000f;
                foreach (var a in Character.Characters)
                {
                    if (a != this && a.alive && !a.fall)
                    {
                        float d = (a.transform.position - transform.position).magnitude;
                        if (d < global.instance.roi)
                        {
                            Vector3 perpendicular = (a.transform.position - transform.position).normalized;
                            perpendicular = new Vector3(-perpendicular.z, perpendicular.y, perpendicular.x) * Mathf.Pow(bodyscale, 1f/3) / 4;
                            if (
                            !Physics.Raycast(transform.position + perpendicular, (a.transform.position - transform.position).normalized, (a.transform.position - transform.position).magnitude, 512) &&
                             !Physics.Raycast(transform.position - perpendicular, (a.transform.position - transform.position).normalized, (a.transform.position - transform.position).magnitude, 512)
                            )
                            {
                                pointsTochoose.Add(a.gameObject);

                                if (a.bodyscale < bodyscale && d < mini)
                                {
                                    smallest = a;
                                    mini = d;
                                }
                            }
                        }
                    }
                }






                if (enemy == null)
                {
                    // A smaller visible rival is chased 70% of the time; otherwise a random
                    // visible character is drawn, possibly none.
                    if (smallest != null && Random.Range(0f, 1f) > 0.3f)
                    {
                        enemy = smallest.gameObject;
                    }
                    else if (pointsTochoose.Count > 0)
                    {
                        // The range is widened by 20% so some draws miss the list. With 5
                        // candidates, Random.Range(0, 7) gives 0 to 6 because its integer max is
                        // exclusive, so 2 draws in 7 pick nobody and navigation runs instead.
                        int a = Random.Range(0, (int)(pointsTochoose.Count * 1.2f) + 1);
                        if (a < pointsTochoose.Count)
                        {
                            enemy = pointsTochoose[a];
                            navigatePoint = null;
                        }
                    }
                }
            }
           

            if (enemy != null)
            {
                Vector3 v = enemy.transform.position - transform.position;
                Vector2 direction = new Vector2(v.x, v.z);
                direction.Normalize();

                // Unit vector on the ground plane pointing toward the enemy.
                targetDirection = direction;
            }
            
            else if (enemy == null  )
            {
                // Picks a new navigation point at random among those within navigateDistance and
                // in clear sight. Each must also have something in mask 1024 within 10 units
                // straight below it; only the direction of the huge downward vector matters, since
                // the ray length is 10.
                if (navigatePoint == null)
                {
                    pointsTochoose.Clear();
                    foreach (var a in NavigatePoint.NavigatePoints)
                    {
                        if (a != navigatePoint)
                        {
                            if ((a.transform.position - transform.position).magnitude < global.instance.navigateDistance)
                            {
                                Vector3 perpendicular = (a.transform.position - transform.position).normalized;
                                perpendicular = new Vector3(-perpendicular.z, perpendicular.y, perpendicular.x) * Mathf.Pow(bodyscale, 1f/3) / 4;
                                if (
                                   !Physics.Raycast(transform.position + perpendicular, (a.transform.position - transform.position).normalized, (a.transform.position - transform.position).magnitude, 512) &&
                                    !Physics.Raycast(transform.position - perpendicular, (a.transform.position - transform.position).normalized, (a.transform.position - transform.position).magnitude, 512)
                                    )
                                {
                                    if (Physics.Raycast(a.transform.position, new Vector3(0, -1000000000f, 0), 10f, 1024))
                                    {
                                        pointsTochoose.Add(a.gameObject);
                                    }
                                }
                            }
                        }
                    }
                    if (pointsTochoose.Count > 0)
                    {
                        navigatePoint = pointsTochoose[Random.Range(0, pointsTochoose.Count)];
                    }
                }
                if (navigatePoint != null)
                {
                    // Until the point is within reachDistance, the new direction replaces the
                    // current one only when the two unit vectors differ by more than 0.3, about 17
                    // degrees. The replacement gets up to 0.2 of random jitter per axis before
                    // normalizing, so the path wanders.
                    if ((navigatePoint.transform.position - transform.position).magnitude > global.instance.reachDistance)
                    {
                        Vector3 v = navigatePoint.transform.position - transform.position;
                        Vector2 direction = new Vector2(v.x, v.z);
                        direction.Normalize();


                        targetDirection.Normalize();
                        if ((direction - targetDirection).magnitude > 0.3f)
                        {
                            targetDirection = direction;
                            targetDirection += new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * 0.2f;
                            targetDirection.Normalize();
                        }
                        
                    }
                    else
                    {
                        // Reached: the point is forgotten so a new one is chosen on the next slow
                        // step.
                        navigatePoint = null;
                    }
                }
            }
        }
        else
        {

            // Too fast: every target is dropped and steering points against the horizontal
            // velocity.
            enemy = null;
            navigatePoint = null;
            letterPoint = null;
            targetDirection = new Vector2(-vel.x, -vel.z);
        }
    }

    /// <summary>
    /// Forgets the letter tile, so the next slow step searches again.
    /// </summary>
    public override void OnTouchLetter()
    {
        letterPoint = null;
    }

    /// <summary>
    /// Bumping into another Character or an obstacle drops the enemy and navigation point, so the
    /// next step picks again.
    /// </summary>
    protected override  void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);
        if (collision.gameObject.GetComponent<Character>() != null)
        {
            enemy = null;
            navigatePoint = null;
        }
        if (collision.gameObject.GetComponent<obstacle>() != null)
        {
            enemy = null;
            navigatePoint = null;
        }
    }
    /// <summary>
    /// Editor view of the current enemy and navigation point as two parallel lines. It uses a fifth
    /// of the cube-root scale, where the sight rays use a quarter.
    /// </summary>
    void OnDrawGizmos()
    {
        if (alive)
        {
            if (enemy != null)
            {
                Gizmos.color = Color.green;
                Vector3 perpendicular = (enemy.transform.position - transform.position).normalized;
                perpendicular = new Vector3(-perpendicular.z, perpendicular.y, perpendicular.x) * Mathf.Pow(bodyscale, 1f/3) / 5;
                Gizmos.DrawLine(transform.position + perpendicular, enemy.transform.position + perpendicular);
                Gizmos.DrawLine(transform.position - perpendicular, enemy.transform.position - perpendicular);


            }
            if (navigatePoint != null)
            {
                Vector3 perpendicular = (navigatePoint.transform.position - transform.position).normalized;
                perpendicular = new Vector3(-perpendicular.z, perpendicular.y, perpendicular.x) * Mathf.Pow(bodyscale, 1f / 3) / 5;
                Gizmos.color = Color.grey;
                Gizmos.DrawLine(transform.position + perpendicular, navigatePoint.transform.position + perpendicular);
                Gizmos.DrawLine(transform.position - perpendicular, navigatePoint.transform.position - perpendicular);
            }
        }
    }
    void OnGUI()
    {
    }

}
