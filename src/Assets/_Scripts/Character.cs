/*
 * Drives a physics body that steers toward targetDirection under a turn-rate limit and is pushed
 * forward up to a walking speed. It also squash-animates after bumps and dies when it falls below
 * y = -1. A downward raycast finds the floor tile it stands on, and that tile's letter fills
 * missing letters in the words copied from WordManager, following PassParameter.playMode.
 * Collisions record the last bumper, and on death that bumper is credited through onKill. Every
 * instance sits in the static Characters list, which the cleanup hook registered in
 * global.instance.clears empties.
 */
using System.Collections.Generic;
using UnityEngine;

public class Character : MonoBehaviourEx {
    protected Vector2 direction = new Vector2(0, 1);
    protected Vector2 targetDirection = new Vector2(0, 1);
    protected Character bumper;
    [HideInInspector]
    public Vector3 originScale;
    public bool fall;
    private float animateTime;
    /// <summary>
    /// Words store missing letters in lowercase and filled letters in uppercase, which is why the
    /// helpers below test for characters &gt;= 'a'.
    /// </summary>
    public List<Texture> textures;
    public string showName = string.Empty;
    public ParticleSystem ps;
    [HideInInspector]
    public int bodyscale = 1;
    public bool alive = true;
    [HideInInspector]
    public List<string> words = new List<string>();
    protected Transform realBody;
    public ParticleSystem enlargeEffect;
    public virtual int getSkinIndex() {
        // The result is 0–11 and is used in Start as a child index under child 0, so the body
        // needs at least that many skin children.
        return Random.Range(0, 12);
    }
    public static List<Character> Characters = new List<Character>();
    private static float animateLength = 0.3f;
    [HideInInspector]
    public int kill;
    RaycastHit rh = new RaycastHit();
    int wordOrder;
    void setWords() {
        if (this.wordOrder != WordManager.instance.wordOrder) {
            words.Clear();
            foreach (string word in WordManager.instance.GetWords()) {
                words.Add(word);
            }
            this.wordOrder = WordManager.instance.wordOrder;
        }
    }
    [HideInInspector]
    public float dieTime;
    protected virtual void Start() {
        dieTime = 10000;
        if (!global.instance.clears.ContainsKey("Character")) {
            // Registered only once under one key, so a single delegate clears the list for all
            // characters.
            global.instance.clears["Character"] = delegate {
                Characters.Clear();
            };
        }
        Characters.Add(this);
        Vector3 vector3 = transform.forward;
        targetDirection = direction = new Vector2(vector3.x, vector3.z);
        originScale = transform.GetChild(0).localScale;
        int skin = getSkinIndex();
        // The default skin at index 0 is hidden and the chosen one shown; when skin is 0 it is
        // switched back on.
        transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
        transform.GetChild(0).GetChild(skin).gameObject.SetActive(true);
        realBody = transform.GetChild(0).GetChild(skin);
    }
    float bumpingCooldown;
    float bumperValid;
    public int getNextChar(string s) {
        for (int i = 0; i < s.Length; ++i) {
            if (s[i] >= 'a') {
                return i;
            }
        }
        return -1;
    }
    public int getLostChar(string s) {
        // Returns an index only when exactly one unfilled letter remains, e.g. "aPPLE" → 0, while
        // "apPLE" and "APPLE" → -1.
        int r = -1;
        for (int i = 0; i < s.Length; ++i) {
            if (s[i] >= 'a') {
                if (r != -1) {
                    return -1;
                }
                r = i;
            }
        }
        return r;
    }
    protected virtual void FixedUpdate() {
        if (!global.instance.started) {
            return;
        }
        setWords();
        bumpingCooldown -= Time.deltaTime;
        bumperValid -= Time.deltaTime;
        animateTime -= Time.deltaTime;
        if (animateTime <= 0) {
            transform.GetChild(0).localScale = originScale;
        }
        if (animateTime > 0) {
            // animateTime runs from 0.3 down to 0, so the sine rises to 1 and falls back; at the
            // peak s = 0.075, giving x × 0.85 and y, z × 1.075.
            float s = 0.15f * Mathf.Sin(animateTime * Mathf.PI / animateLength) * 0.5f;
            transform.GetChild(0).localScale = new Vector3(originScale.x * (1 - 2 * s), originScale.y * (1 + s), originScale.z * (1 + s));
        }
        float dirA = Mathf.Atan2(direction.y, direction.x);
        float dirB = Mathf.Atan2(targetDirection.y, targetDirection.x);
        // Both angles are moved into [0, 2π) so the difference can be wrapped into [-π, π], the
        // shortest turn. For example, 350° to 10° gives -340°, which wraps to +20°.
        if (dirA < 0) {
            dirA += Mathf.PI * 2;
        }
        if (dirB < 0) {
            dirB += Mathf.PI * 2;
        }
        float error = dirB - dirA;
        if (error > Mathf.PI) {
            error -= Mathf.PI * 2;
        }
        if (error < -Mathf.PI) {
            error = Mathf.PI * 2 + error;
        }
        float deltaRadius = global.instance.turnSpeed * Time.deltaTime;
        if (Mathf.Abs(error) > deltaRadius) {
            // Limits the turn to turnSpeed × deltaTime per step, keeping the sign of the error.
            error = Mathf.Sign(error) * deltaRadius;
        }
        dirA += error;
        direction = new Vector2(Mathf.Cos(dirA), Mathf.Sin(dirA));
        // Converts the xz angle into a Unity yaw; direction (0,1) gives π/2, which gives yaw 0 and
        // faces +z, matching how Start reads transform.forward.
        transform.rotation = Quaternion.Euler(0, -dirA * 180 / Mathf.PI + 90, 0);
        // Read once, so the walk check below compares against the speed from before the cap.
        Vector3 velocity = GetComponent<Rigidbody>().velocity;
        if (velocity.magnitude > global.instance.maxSpeed) {
            GetComponent<Rigidbody>().velocity = velocity.normalized * global.instance.maxSpeed;
        }
        float maxwalkSpeed = global.instance.walkSpeed;
        if (GetComponent<Player>() != null) {
            maxwalkSpeed = global.instance.playerSpeed;
        }
        if (velocity.magnitude <= maxwalkSpeed) {
            GetComponent<Rigidbody>().AddForce(new Vector3(direction.x, 0, direction.y) * global.instance.force * GetComponent<Rigidbody>().mass);
        }
        // The alive check keeps ondie from running again on later steps.
        if (transform.position.y < -1 && alive) {
            ondie();
        }
        // Looks straight down for up to 10 units on layer 10 only, because the vector's length
        // does not matter once a max distance is given. With no hit, the character counts as
        // falling.
        if (!Physics.Raycast(transform.position, new Vector3(0, -1000000000.0f, 0), out rh, 10, 1 << 10)) {
            gameObject.layer = 0;
            fall = true;
        } else {
            gameObject.layer = 11;
            fall = false;
            // The letterScript is on the parent of the object that owns the hit collider.
            letterScript ls = rh.collider.gameObject.transform.parent.gameObject.GetComponent<letterScript>();
            if (ls != null && ls.letter != ' ') {
                // Study mode fills at most one letter per step. The first pass completes any word
                // whose single missing letter matches. Otherwise the first matching lowercase
                // letter in any word is filled, and the word counts as complete only if no
                // lowercase remains. Each throw just leaves the nested loops, and after the empty
                // catch the touchLetter steps run whether or not a letter matched.
                if (PassParameter.playMode.Equals("study")) {
                    try {
                        for (int i = 0; i < words.Count; ++i) {
                            int c = this.getLostChar(words[i]);
                            if (c != -1 && words[i][c] == ls.letter) {
                                words[i] = words[i].Remove(c, 1);
                                // Subtracting 32 turns an ASCII lowercase letter into its
                                // uppercase form, e.g. 'p' → 'P'.
                                words[i] = words[i].Insert(c, ((char)(ls.letter - 32)).ToString());
                                base.SendMessage("OnMsg", "completeWord", SendMessageOptions.DontRequireReceiver);
                                Enlarge();
                                OnCompleteWord(i);
                                throw new System.Exception();
                            }
                        }
                        for (int i = 0; i < words.Count; ++i) {
                            for (int j = 0; j < words[i].Length; ++j) {
                                if (words[i][j] == ls.letter) {
                                    words[i] = words[i].Remove(j, 1);
                                    words[i] = words[i].Insert(j, ((char)(ls.letter - 32)).ToString());
                                    Debug.Log(words[i]);
                                    for (int k = 0; k < words[i].Length; ++k) {
                                        if (words[i][k] >= 'a') {
                                            throw new System.Exception();
                                        }
                                    }
                                    base.SendMessage("OnMsg", "completeWord", SendMessageOptions.DontRequireReceiver);
                                    Enlarge();
                                    OnCompleteWord(i);
                                    throw new System.Exception();
                                }
                            }
                        }
                    } catch (System.Exception) {
                    }
                    base.SendMessage("OnMsg", "touchLetter", SendMessageOptions.DontRequireReceiver);
                    ls.Touch();
                    this.OnTouchLetter();
                } else if (PassParameter.playMode.Equals("challenge")) {
                    // Challenge mode uses only words[0], which must therefore exist, and accepts
                    // only the next unfilled letter in order.
                    int c = this.getNextChar(words[0]);
                    if (c != -1 && words[0][c] == ls.letter) {
                        words[0] = words[0].Remove(c, 1);
                        words[0] = words[0].Insert(c, ((char)(ls.letter - 32)).ToString());
                        // The word is complete when the filled slot is the last one, e.g. c = 4 in
                        // "APPLe".
                        if (c == words[0].Length - 1) {
                            base.SendMessage("OnMsg", "completeWord", SendMessageOptions.DontRequireReceiver);
                            Enlarge();
                        }
                        base.SendMessage("OnMsg", "touchLetter", SendMessageOptions.DontRequireReceiver);
                        ls.Touch();
                        this.OnTouchLetter();
                    }
                    // -1 means words[0] has no lowercase left, so the word is already complete.
                    if (c == -1) {
                        this.OnCompleteWord();
                    }
                }
            }
        }
        transform.GetChild(2).gameObject.SetActive(false);
        if (Characters[0] == this && Characters.Count >= 2) {
            // The indicator is hidden on every step and shown again only for Characters[0] when it
            // ranks ahead of Characters[1]. Being alive outweighs size, since 100 beats any 10 ×
            // bodyscale gap below 10. For example, both alive with sizes 3 and 2 gives 10 > 0.
            if (((alive ? 1 : 0) - (Characters[1].alive ? 1 : 0)) * 100 + (bodyscale - Characters[1].bodyscale) * 10 > 0) {
                transform.GetChild(2).gameObject.SetActive(true);
            }
        }
    }
    public virtual void OnTouchLetter() { }
    public virtual void OnCompleteWord() { }
    public virtual void OnCompleteWord(int i) { }
    public virtual void Enlarge() {
        // The cube-root ratio makes volume grow in step with bodyscale, and the mass factor keeps
        // mass at start mass × bodyscale. Going from 1 to 2 gives scale × 1.26 and mass × 2.
        transform.localScale *= Mathf.Pow(bodyscale + 1, 1.0f / 3.0f) / Mathf.Pow(bodyscale, 1.0f / 3.0f);
        GetComponent<Rigidbody>().mass *= (bodyscale + 1.0f) / bodyscale;
        ++bodyscale;
        base.SendMessage("OnMsg", "enlarge", SendMessageOptions.DontRequireReceiver);
        // Clearing bumper means a death right after growing gives no one the kill.
        bumper = null;
        if (enlargeEffect != null) {
            enlargeEffect.Play();
        }
    }
    public void AllChildren(Transform tr, System.Action<Transform> a) {
        a(tr);
        for (int i = 0; i < tr.childCount; ++i) {
            AllChildren(tr.GetChild(i), a);
        }
    }
    public virtual void onKill(Character dead) {
        // Credit is given only while the killer is alive and the victim's last collision was under
        // 2 s ago.
        if (alive && dead.bumperValid > 0) {
            kill++;
            if (PassParameter.playMode.Equals("game")) {
                Enlarge();
            }
            base.SendMessage("OnMsg", "kill", SendMessageOptions.DontRequireReceiver);
        }
    }
    public virtual void ondie() {
        dieTime = Time.time;
        alive = false;
        gameObject.layer = 0;
        gameObject.SetActive(false);
        // Moves every descendant off its layer as well, because setting the root layer alone
        // leaves the children unchanged.
        AllChildren(transform, tr => {
            tr.gameObject.layer = 0;
        });
        if (bumper != null) {
            bumper.onKill(this);
            // Cleared so the same kill is not credited twice.
            bumper = null;
        }
    }
    protected virtual void OnCollisionEnter(Collision collision) {
        Character c = collision.gameObject.GetComponent<Character>();
        if (c != null) {
            // Points from the other character toward this one; each of the pair runs this method,
            // so both are pushed apart.
            Vector3 relativePos = (transform.position - c.transform.position).normalized;
            animateTime = animateLength;
            this.transform.GetChild(0).localScale = originScale;
            // realBody is moved to the root while child 0 turns toward the hit, so the visible
            // body keeps its world orientation. Asin keeps the turn within ±90°.
            realBody.parent = transform;
            transform.GetChild(0).localRotation = Quaternion.Euler(0, Mathf.Asin(Vector3.Dot(relativePos, transform.forward)) * 180 / Mathf.PI, 0);
            realBody.parent = transform.GetChild(0);
            // The geometric mean mass, e.g. √(1 × 4) = 2, scales the push the same way for both
            // sides of a collision.
            float mass = Mathf.Pow(GetComponent<Rigidbody>().mass * c.GetComponent<Rigidbody>().mass, 0.5f);
            GetComponent<Rigidbody>().AddForce(relativePos * global.instance.bumperForce * mass);
            // This branch needs both cooldowns to have run out (the other's strictly below 0),
            // this character to lie ahead of the other, and this character to face away from it.
            // Only then does this character get an extra forward push while the other gets a 0.2 s
            // cooldown and an "attack" message.
            if (bumpingCooldown <= 0 && c.bumpingCooldown < 0 && Vector3.Dot(relativePos, c.transform.forward) > 0.3f && Vector3.Dot(relativePos, transform.forward) > 0.5f) {
                GetComponent<Rigidbody>().AddForce(new Vector3(transform.forward.x, 0, transform.forward.z) * global.instance.attackForce * mass);
                c.bumpingCooldown = 0.2f;
                if (ps != null) {
                    ps.Play();
                }
                Debug.Log("attack" + name);
                c.SendMessage("OnMsg", "attack", SendMessageOptions.DontRequireReceiver);
            }
            else {
                c.SendMessage("OnMsg", "bump", SendMessageOptions.DontRequireReceiver);
            }
            bumper = collision.gameObject.GetComponent<Character>();
            // The bumper stays creditable for 2 s, counted down in FixedUpdate.
            bumperValid = 2.0f;
        }
    }
}
