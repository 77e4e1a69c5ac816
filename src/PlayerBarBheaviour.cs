/*
 * Drives the player piece on the board. Taps on either half of the screen, or the arrow keys, add
 * left and right steps to a queue, and the piece moves diagonally upward one step at a time with
 * DOTween. Update starts a chain only when `stopped` is true, each step first asks
 * GameController.StartMoveTo for permission, and OnFinishMovement pops the finished step and
 * starts the next, so `stopped` and `directions` are the shared movement state. Teleport
 * coroutines clear the queue and hold `canMove` false until the transfer ends. Tagged trigger
 * colliders kill the piece, flip switches or shake bouncers.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class PlayerBarBheaviour : MonoBehaviour
{
    void Awake()
    {
        // Whichever bar runs Awake last becomes the static instance that other scripts reach.
        instance = this;
        directions = new List<direction>();
        // True means no tween chain is running, which is the condition Update checks before it
        // starts a new chain.
        stopped = true;
    }

    public static PlayerBarBheaviour instance;

    public bool stopped;

    public List<direction> directions;


    public GameHoleData startHole;

    public void InitPosition(GameHoleData hole)
    {
        // InitAnimation later tweens the piece onto this hole.
        startHole = hole;
        GameController.instance.currentHole = hole;
        CameraMovement.instance.CenterCamera();
    }

    public void InitAnimation()
    {
        AudioManager.instance.PlayClip("startRotation");
        // After unparenting, local scale equals world scale, so the tween below ends at true unit
        // size.
        transform.parent = null;
        transform.DOScale(Vector3.one, 0.5f);
        // The piece lands half a unit below the hole centre, e.g. a hole at (0, 3) gives (0, 2.5,
        // 0).
        transform.DOMove(new Vector3(startHole.x, startHole.y - 0.5f, 0), 0.5f);
        anim.Play("giro1");

        // Uses the same 0.5 s as the tweens, so input is enabled only once the piece has landed.
        Invoke("ShowStick", 0.5f);
    }

    public Transform uiPosition;

    public PhysicMaterial mat;

    public bool usingTp;

    public LayerMask lightOff, lightOn;

    public void SetLight(bool enable)
    {
        if (enable)
        {
            // Log base 2 turns a single-bit mask into a layer index, e.g. mask 256 gives layer 8;
            // the mask needs exactly one bit set.
            gameObject.layer = (int)Mathf.Log(lightOn.value, 2);
        }
        else
        {
            gameObject.layer = (int)Mathf.Log(lightOff.value, 2);
        }
    }

    public Animation anim;

    public GameObject particles;

    public GameObject dieCollider;

    public void CompleteAnimation()
    {
        particles.SetActive(false);
        // Child 0 is the stick that ShowStick turns on again.
        transform.GetChild(0).gameObject.SetActive(false);
        transform.DOScale(Vector3.one * 2, .8f);
        transform.DOMove(uiPosition.position, .8f);
        anim.Play("giro2");
    }

    public void ShowStick()
    {
        GameController.instance.canMove = true;
        particles.SetActive(true);
        transform.GetChild(0).gameObject.SetActive(true);
    }

    public void OnEatSomething()
    {
        // Only plays when no clip is running, so eating does not cut off happy, unhappy or tired
        // clips.
        if (!anim.isPlaying)
        {
            anim.Play("eat");
        }
    }

    public void DoHappy()
    {
        anim.Play("happy");
    }

    public void DoUnHappy()
    {
        anim.Play("unhappy");
    }

    public void DoTired()
    {
        anim.Play("tired_1");
        // tired_2 starts when tired_1 ends.
        anim.PlayQueued("tired_2");
    }

    public void DoFinishTired()
    {
        anim.Play("tired_3");
    }

    void Update()
    {
        if (GameController.instance.state != gameState.PLAYING && GameController.instance.state != gameState.WAITING_TO_PLAY)
        {
            return;
        }

        if (!GameController.instance.canMove)
        {
            return;
        }
        // Screen.width / 2 is integer division; at width 1081 the split is 540, and a click
        // exactly on it counts as LEFT.
        if (Input.GetMouseButtonDown(0))
        {
            if (Input.mousePosition.x > Screen.width / 2)
            {
                directions.Add(direction.RIGHT);
            }
            else
            {
                directions.Add(direction.LEFT);
            }
        }

        // A click and a key press in the same frame both add a step.
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            directions.Add(direction.LEFT);
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            directions.Add(direction.RIGHT);
        }


        // Input that arrives during a move is only buffered here; OnFinishMovement consumes the
        // rest of the queue.
        if (stopped && directions.Count > 0)
        {
            stopped = false;
            DecideMovement(directions[0]);
        }
    }

    public float completeMoveTime = 0.15f;
    /// <summary>
    /// Half of completeMoveTime, so a move split into two tweens takes as long as one full
    /// diagonal.
    /// </summary>
    public float middleMoveTime = 0.075f;

    /// <summary>
    /// Moves the piece 2 units sideways and 2 up for the step at the head of the queue. An early
    /// return leaves both the queue and `stopped` unchanged.
    /// </summary>
    public void DecideMovement(direction dir)
    {
        if (GameController.instance.state != gameState.PLAYING && GameController.instance.state != gameState.WAITING_TO_PLAY)
        {
            return;
        }
        if (!GameController.instance.canMove)
        {
            return;
        }
        if (dir == direction.RIGHT)
        {
            Vector3 finalDestination = transform.position + Vector3.right * 2 + Vector3.up * 2;
            // A step that would reach x ≥ 4 bounces off the side: from x = 2 the piece goes to (3,
            // y+1) and then back to (2, y+2).
            if (finalDestination.x >= 4)
            {
                // If the controller refuses the step, it is dropped and the piece goes idle; any
                // remaining steps are picked up on the next Update.
                if (GameController.instance.StartMoveTo(direction.RIGHT))
                {
                    finalDestination = transform.position + Vector3.right * 1 + Vector3.up * 1;
                    transform.DOMove(finalDestination, middleMoveTime).SetEase(Ease.Linear);
                    // transform.position has not moved yet because the first tween has only just
                    // started, so this target is relative to the start point.
                    finalDestination = transform.position + Vector3.up * 2;
                    // The second half waits middleMoveTime, and only it calls OnFinishMovement, so
                    // the chain goes on after both halves.
                    transform.DOMove(finalDestination, middleMoveTime).SetEase(Ease.Linear).SetDelay(middleMoveTime).OnComplete(OnFinishMovement);

                }
                else
                {
                    // Remove deletes the first matching element, which is the head itself.
                    directions.Remove(directions[0]);
                    stopped = true;
                }
            }
            else
            {
                if (GameController.instance.StartMoveTo(direction.RIGHT))
                {
                    transform.DOMove(finalDestination, completeMoveTime).SetEase(Ease.Linear).OnComplete(OnFinishMovement);
                }
                else
                {
                    directions.Remove(directions[0]);
                    stopped = true;
                }
            }
        }
        else
        {
            Vector3 finalDestination = transform.position - Vector3.right * 2 + Vector3.up * 2;
            // Mirror of the right-hand bounce: a target at x ≤ -4 bends back toward the start
            // column.
            if (finalDestination.x <= -4)
            {

                if (GameController.instance.StartMoveTo(direction.LEFT))
                {
                    finalDestination = transform.position - Vector3.right * 1 + Vector3.up * 1;
                    transform.DOMove(finalDestination, middleMoveTime).SetEase(Ease.Linear);
                    finalDestination = transform.position + Vector3.up * 2;
                    transform.DOMove(finalDestination, middleMoveTime).SetEase(Ease.Linear).SetDelay(middleMoveTime).OnComplete(OnFinishMovement);
                }
                else
                {
                    directions.Remove(directions[0]);
                    stopped = true;
                }
            }
            else
            {
                if (GameController.instance.StartMoveTo(direction.LEFT))
                {
                    transform.DOMove(finalDestination, completeMoveTime).SetEase(Ease.Linear).OnComplete(OnFinishMovement);
                }
                else
                {
                    directions.Remove(directions[0]);
                    stopped = true;
                }
            }
        }
    }


    void OnFinishMovement()
    {
        // Pops the step that just finished before the controller reacts to the move.
        directions.Remove(directions[0]);
        GameController.instance.OnMove();
        if (directions.Count == 0)
        {
            stopped = true;
        }
        else
        {
            // Chains straight into the next buffered step without waiting for Update.
            DecideMovement(directions[0]);
        }
    }

    public IEnumerator TeleportAnimation(GameHoleData enter)
    {
        particles.SetActive(false);
        GameController.instance.canMove = false;
        // Discards any buffered taps so the piece does not walk on from the exit by itself.
        directions.Clear();
        stopped = true;
        usingTp = true;
        yield return new WaitForSeconds(0.2f);
        // The exit point comes from the TeleportBehaviour on the entry hole's item.
        Vector3 exit = enter.item.GetComponent<TeleportBehaviour>().exitPosition;
        AudioManager.instance.PlayClip("tp");
        GameObject tp = Instantiate(SceneGenerator.instance.teleportPrefab);
        tp.transform.eulerAngles = SceneGenerator.instance.teleportPrefab.transform.eulerAngles;
        // The instance has no parent, so its local position is its world position.
        tp.transform.localPosition = exit;
        // Tilts, slides out 2 units along local Z, snaps to the exit, tilts the other way, slides
        // back and straightens: 0.6 s of tweens after the 0.2 s wait.
        yield return transform.DOLocalRotate(new Vector3(-45, -90, 90), 0.2f).WaitForCompletion();
        yield return transform.DOLocalMoveZ(2, 0.15f).WaitForCompletion();
        transform.position = exit;
        transform.localEulerAngles = new Vector3(45, -90, 90);
        yield return transform.DOLocalMoveZ(0, 0.15f).WaitForCompletion();
        yield return transform.DOLocalRotate(new Vector3(0, -90, 90), 0.1f).WaitForCompletion();
        // Runs after the piece sits at the exit, so the controller's hole update sees the new
        // position.
        GameController.instance.UpdateHole();
        GameController.instance.canMove = true;
        // Only a TELEPORT quest counts the jump; the used teleporter item is then hidden.
        if (GameController.instance.currentQuest.type == QuestType.TELEPORT)
        {
            enter.item.gameObject.SetActive(false);
            GameController.instance.currentQuestValue++;
            UIController.instance.ShowLeftQuestLabel();
            AudioManager.instance.PlayClip("step");
            UIController.instance.UpdateQuest();

        }
        usingTp = false;
        yield return new WaitForSeconds(0.3f);

        // The exit effect rises 3 units and is not destroyed here.
        tp.transform.DOLocalMoveY(3, 0.3f);

        particles.SetActive(true);
    }


    /// <summary>
    /// Same sequence as TeleportAnimation, but using the TeleportToPastBehaviour exit and the
    /// tpToPast prefab, and counting TELEPORT_PAST quests.
    /// </summary>
    public IEnumerator TeleportToPastAnimation(GameHoleData enter)
    {
        particles.SetActive(false);
        GameController.instance.canMove = false;
        directions.Clear();
        stopped = true;
        usingTp = true;
        yield return new WaitForSeconds(0.2f);
        Vector3 exit = enter.item.GetComponent<TeleportToPastBehaviour>().exitPosition;
        AudioManager.instance.PlayClip("tp");
        GameObject tp = Instantiate(SceneGenerator.instance.tpToPastPrefab);
        tp.transform.eulerAngles = SceneGenerator.instance.tpToPastPrefab.transform.eulerAngles;
        tp.transform.localPosition = exit;
        yield return transform.DOLocalRotate(new Vector3(-45, -90, 90), 0.2f).WaitForCompletion();
        yield return transform.DOLocalMoveZ(2, 0.15f).WaitForCompletion();
        transform.position = exit;
        transform.localEulerAngles = new Vector3(45, -90, 90);
        yield return transform.DOLocalMoveZ(0, 0.15f).WaitForCompletion();
        yield return transform.DOLocalRotate(new Vector3(0, -90, 90), 0.1f).WaitForCompletion();
        GameController.instance.UpdateHole();
        GameController.instance.canMove = true;
        if (GameController.instance.currentQuest.type == QuestType.TELEPORT_PAST)
        {
            enter.item.gameObject.SetActive(false);
            GameController.instance.currentQuestValue++;
            UIController.instance.ShowLeftQuestLabel();
            AudioManager.instance.PlayClip("step");
            UIController.instance.UpdateQuest();

        }
        usingTp = false;
        yield return new WaitForSeconds(0.3f);

        tp.transform.DOLocalMoveY(3, 0.3f);

        particles.SetActive(true);
    }


    /// <summary>
    /// Does nothing unless the state is PLAYING; WAITING_TO_PLAY is not enough here.
    /// </summary>
    public void OnDie(direction dir = direction.NONE)
    {
        if (GameController.instance.state != gameState.PLAYING)
        {
            return;
        }
        particles.SetActive(false);
        // Detaching child 0 leaves the stick behind in place while the body falls.
        transform.GetChild(0).transform.parent = null;
        GetComponent<BoxCollider>().isTrigger = false;
        GetComponent<Rigidbody>().isKinematic = false;
        // Stops running move tweens so they do not keep setting the position of the now
        // physics-driven body.
        transform.DOKill();
        GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        // NONE, the default, lets the body drop with no knockback; LEFT or RIGHT throws it up and
        // to that side with a spin.
        if (dir != direction.NONE)
        {
            if (dir == direction.LEFT)
            {
                transform.gameObject.GetComponent<Rigidbody>().AddForce((Vector3.up * 4000) + (Vector3.left * 4000), ForceMode.Impulse);
                transform.gameObject.GetComponent<Rigidbody>().AddTorque(0, -2000, 0, ForceMode.Impulse);
            }
            else if (dir == direction.RIGHT)
            {
                transform.gameObject.GetComponent<Rigidbody>().AddForce((Vector3.up * 4000) + (Vector3.right * 4000), ForceMode.Impulse);

                transform.gameObject.GetComponent<Rigidbody>().AddTorque(0, 2000, 0, ForceMode.Impulse);
            }
        }
        // The loss is reported only after the physics are set up.
        GameController.instance.OnLost();
    }


    void OnTriggerEnter(Collider col)
    {
        // Triggers are ignored under the same state and canMove gate as input.
        if (GameController.instance.state != gameState.PLAYING && GameController.instance.state != gameState.WAITING_TO_PLAY)
        {
            return;
        }
        if (!GameController.instance.canMove)
        {
            return;
        }
        // The tags are checked separately, not with else-if, so each matching tag runs its own
        // branch.
        if (col.tag == "wall")
        {
            // A wall kills without a direction, so the piece falls without a push.
            OnDie();
        }
        if (col.tag == "switch")
        {
            GameController.instance.OnSwitch(col.gameObject);
        }
        if (col.tag == "rebotar")
        {
            col.gameObject.transform.GetChild(0).gameObject.SetActive(false);
            AudioManager.instance.PlayClip("bounce");
            // Shakes the bouncer 0.3 units along x for 0.25 s with vibrato 20 and no randomness.
            col.transform.DOShakePosition(0.25f, new Vector3(0.3f, 0, 0),20,0,false);

        }
    }
}

public enum direction
{
    /// <summary>
    /// OnDie's default value, meaning no push direction.
    /// </summary>
    NONE,
    LEFT,
    RIGHT
}
