/*
 * Runs a rising lava band between fromHeight and toHeight. When the player is inside the band and
 * the lava is inactive, the lava is placed 7 units below the player and begins rising at a speed
 * taken from velocityCurve; it kills the player once above them unless a teleport is in progress.
 * Climbing above toHeight marks the band finished and credits a LAVA_FLOOR quest once; 5 units
 * higher the lava is hidden and reset. UpdateHeight sets the two bounds.
 */
using UnityEngine;

public class LavaBehaviour : MonoBehaviour
{
    public static LavaBehaviour instance;
    public int fromHeight;
    public int toHeight;

    public Transform lava;
    public bool activated;
    public bool finished;

    public AnimationCurve velocityCurve;
    public Transform helper;
    private bool didSound = false;

    void Awake()
    {
        instance = this;
        // Both bounds start at -100 until UpdateHeight sets them.
        this.fromHeight = -100;
        this.toHeight = -100;
    }

    /// <summary>
    /// start=true sets the lower bound and re-arms the warning sound; otherwise the upper bound is
    /// set and, for a lava quest, the helper marker is moved to that height.
    /// </summary>
    public void UpdateHeight(int height, bool start = false)
    {
        if (start)
        {
            didSound = false;
            this.fromHeight = height;
        }
        else
        {
            toHeight = height;
            if (GameController.instance.currentQuest.type == QuestType.LAVA_FLOOR)
            {
                helper.gameObject.SetActive(true);
                helper.transform.position = new Vector3(0,toHeight,-1.2f);
            }
        }
    }

    void Update()
    {
        if (PlayerBarBheaviour.instance.transform.position.y < toHeight && activated)
        {
            // Speed comes from the curve at the lava's height above fromHeight; e.g. lava at y 12
            // with fromHeight 10 rises velocityCurve.Evaluate(2) units per second, scaled by
            // deltaTime.
            lava.Translate(0,this.velocityCurve.Evaluate(lava.position.y-this.fromHeight)*Time.deltaTime,0);
            // The warning plays once, when the lava is within 10 units below the player.
            if (lava.position.y > PlayerBarBheaviour.instance.transform.position.y - 10 && !didSound )
            {
                AudioManager.instance.PlayClip("lava");
                didSound = true;
            }
            if (lava.position.y > PlayerBarBheaviour.instance.transform.position.y && !PlayerBarBheaviour.instance.usingTp)
            {
                PlayerBarBheaviour.instance.OnDie(direction.NONE);
            }
        }

        else
        {
            // finished ensures OnPassedLava runs once per pass; the return skips the rest of this
            // frame.
            if (activated && !finished)
            {
                if (PlayerBarBheaviour.instance.transform.position.y > toHeight)
                {
                    finished = true;
                    if (GameController.instance.currentQuest.type == QuestType.LAVA_FLOOR)
                    {
                        helper.gameObject.SetActive(false);
                        GameController.instance.OnPassedLava();
                    }
                    return;
                }
            }

            // After 5 more units of climbing, the lava is hidden and the flags cleared, so the
            // band can activate again.
            if (activated && finished)
            {
                if (PlayerBarBheaviour.instance.transform.position.y > toHeight+5)
                {
                    activated = false;
                    finished = false;
                    this.lava.gameObject.SetActive(false);
                }
            }
            
            // Activation needs the player strictly between fromHeight and toHeight with the lava
            // idle.
            if (PlayerBarBheaviour.instance.transform.position.y < toHeight)
            {
                if (PlayerBarBheaviour.instance.transform.position.y > fromHeight && !activated)
                {
                    lava.transform.position = new Vector3(lava.transform.position.x,PlayerBarBheaviour.instance.transform.position.y-7,lava.transform.position.z);
                    lava.gameObject.SetActive(true);
                    activated = true;
                }
            }
        }
    }


}
