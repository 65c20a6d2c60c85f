/*
 * Drives one town character through its plot. Setup places it on the grid, registers it and wires
 * its meeting event, and Update then runs each frame while the town is RUNNING. At an interval
 * scaled by Smartness, the character asks its PlotManager to advance, and EvaluateStep turns the
 * ready node into work: either a walk target or a timed speech coroutine. A walk is a DOTween
 * sequence along an A* path, and both the sequence's completion and the coroutine report back
 * through LifePlan.Complete. Separately, the character watches nearby cells for the player and
 * raises NPCMetPlayerEvent unless the player last met this same character.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using Gamelogic.Grids;
using PlotBehaviourTree;
using TMPro;
using UnityEngine;
using Random=UnityEngine.Random;

public class NPC : MonoBehaviour {

    public enum NPCName {
        NONE,
        POLICEMAN,
        DRUG_DEALER,
        BULLY,
        UNCLE,
        BOYFRIEND,
        CINDY,
        TOM,
        BROTHER
    }

    public enum NPCState {
        FOLLOWING_STORY,
        TALKING_WITH_PLAYER
    }

    public delegate void NPCMetPlayerAction(NPC npc);

    /// <summary>
    /// Shared by every NPC, and each Setup takes the next values from it, so characters set up
    /// later draw above earlier ones.
    /// </summary>
    public static int LastSort = 7;

    public event NPCMetPlayerAction NPCMetPlayerEvent;

    public NPCName CharacterName;

    public TT.FinNum Smartness;

    private float lastLookedAround;
    /// <summary>
    /// Time.time of the last plot step and of the last player check; Update compares the elapsed
    /// time against the thought interval and against TownSceneManager.I.CheckForPlayerInterval.
    /// </summary>
    private float lastHadThought;
    private float lastCheckedForPlayer;
    public bool isAnimating = true;
    /// <summary>
    /// Current walk sequence; it stays null until Update builds the first walk.
    /// </summary>
    private Sequence mySequence;

    public TT.FinNum PendingCrimes;

    private PlotManager LifePlan;

    private PlotNode lastOneCalledCompleteOn;

    public SpriteRenderer Sprite;

    public Animator Anim;

    public SpriteRenderer DialogueBalloon;

    public TextMeshPro BalloonChat;

    /// <summary>
    /// Set by Setup; Update starts walks only once it is true.
    /// </summary>
    private bool setupped;

    /// <summary>
    /// True from the moment a walk sequence is built until it completes, which stops Update from
    /// building a new path every frame.
    /// </summary>
    private bool transfering;

    /// <summary>
    /// Set by EvaluateStep for a MOVE_TO node and cleared when the walk completes.
    /// </summary>
    private bool moving;

	public RectPoint Target;

    /// <summary>
    /// Grid cell the character stood on as of the last Update. The player check reads it before it
    /// is refreshed, so it lags one frame and starts at the default RectPoint.
    /// </summary>
    private RectPoint lastDetectedAt;

    public NPCState CharacterState;

    private void Awake(){

        // First throws if no child SpriteRenderer has the name, so the prefab needs Person and
        // DialogueBalloon children.
        Sprite = GetComponentsInChildren<SpriteRenderer>().First(x => x.name == "Person");
        Anim = GetComponentInChildren<Animator>();
        DialogueBalloon = GetComponentsInChildren<SpriteRenderer>().First(x => x.name == "DialogueBalloon");
        BalloonChat = GetComponentInChildren<TextMeshPro>();
        DialogueBalloon.gameObject.SetActive(false);

    }

    public void Setup(NPCName CharacterName, PlotManager LifePlan, TT.FinNum Smartness, RectPoint initialPosition) {

        gameObject.name = CharacterName.ToString();
        this.CharacterName = CharacterName;

        Sprite.sprite = TownSceneManager.I.CharactersByname[CharacterName.ToString()];


        // Each call uses three LastSort values. With LastSort at 7, the Baloon gets 7, the Sprite
        // 8, the dialogue balloon 209 and its text 210, which leaves LastSort at 10 for the next
        // NPC. The added 200 lifts speech above the sprites.
        GetComponentsInChildren<SpriteRenderer>().First(x => x.name == "Baloon").sortingOrder = LastSort++;
        Sprite.sortingOrder = LastSort++;
        DialogueBalloon.sortingOrder = 200 + LastSort;
        BalloonChat.renderer.sortingLayerName = "Default";
        BalloonChat.renderer.sortingOrder = DialogueBalloon.sortingOrder + 1;
        LastSort++;

        this.LifePlan = LifePlan;
        this.Smartness = Smartness;
        transform.localPosition = new Vector3(WorldGridManager.I.Map[initialPosition].x,
            WorldGridManager.I.Map[initialPosition].y,
            transform.localPosition.z);
        Target = initialPosition;
        // Setup must run before Update raises this event, since these are its only handlers.
        NPCMetPlayerEvent += PlayerController.I.NPCMetPlayerEvent;
        NPCMetPlayerEvent += ProblemGenerator.I.NPCMetPlayerEvent;
        setupped=true;
        NPCPlots.I.NPCs.Add(this);
        isAnimating = true;

    }

	void Update () {

        // Outside RUNNING, the walk and the animator are frozen and nothing else runs; isAnimating
        // records that the animator must be restarted on resume.
        if (TownSceneManager.I.TownState != TownSceneManager.TownSceneState.RUNNING) {

            if (mySequence!=null && mySequence.IsPlaying()) mySequence.Pause();
            Anim.StartPlayback();
            isAnimating = false;
            return;
        }


        // Resumes a paused walk only while following the story, so a character talking with the
        // player stays still.
        if (CharacterState == NPCState.FOLLOWING_STORY && mySequence != null && !mySequence.IsComplete() && !mySequence.IsPlaying()) mySequence.Play();
        if (!isAnimating) {
            Anim.StopPlayback();
            isAnimating = true;
        }

        RectPoint position = WorldGridManager.I.Map[transform.localPosition];

        // Higher Smartness shortens the interval: a check time of 6 seconds and Smartness 3 give a
        // plot step every 2 seconds.
        float getNextCharacterThoughtTime = TownSceneManager.I.FeelBasicCharacterCheckTime/(int)Smartness;

//      reactivate players meeting character plot when encountering them
        if (!PlayerController.I.Transfering &&
            (CharacterState == NPCState.FOLLOWING_STORY) &&
            Time.time - lastCheckedForPlayer > TownSceneManager.I.CheckForPlayerInterval) {

            lastCheckedForPlayer = Time.time;

            // Cells within range 4 of the character's last cell. The event fires when the player's
            // last cell is among them, the player is RAISING_EVENTS and LastMet is another NPC;
            // LastMet then blocks repeats until the player meets someone else.
            var positionsD4Down = WorldGridManager.I.GetRange(lastDetectedAt, 4);

            foreach (var playerPos in positionsD4Down) {
                if (PlayerController.I.LastDetectedAt == playerPos &&
                    PlayerController.I.State == PlayerController.PlayerState.RAISING_EVENTS &&
                    PlayerController.I.LastMet != this) {
                    PlayerController.I.LastMet = this;
                    NPCMetPlayerEvent(this);
                }
            }
        }


        if (CharacterState==NPCState.TALKING_WITH_PLAYER &&
            Time.time - lastCheckedForPlayer > TownSceneManager.I.CheckForPlayerInterval) {

            lastCheckedForPlayer = Time.time;

            int distance = PlayerController.I.LastDetectedAt.DistanceFrom(position);

            // Once the player is more than 4 cells away, the conversation ends and the paused walk
            // resumes.
            if (distance > 4) {
                CharacterState = NPCState.FOLLOWING_STORY;

                if (mySequence != null) {
                    mySequence.Play();
                }
            }
        }
    
//        character thinking
        if (CharacterState == NPCState.FOLLOWING_STORY && 
            (Time.time - lastHadThought > getNextCharacterThoughtTime)) {
                    
            lastHadThought = Time.time;

            // A completed plot is reset and told again, and its first node is evaluated on a later
            // thought rather than in this frame.
            LifePlan.TellMe();

            if (LifePlan.Completed) {
                LifePlan.Reset();
                LifePlan.TellMe();
            }
            else {
                EvaluateStep();
            }

        }

        //        execute current plot node logic

        PlotManager.NodeState currentNodeState = LifePlan.NodeAndState[LifePlan.CurrentNode];

        if (position != lastDetectedAt){
            lastDetectedAt = position;
        }

        // A walk starts only for an executing node that EvaluateStep flagged as moving, with no
        // walk already in progress.
        if(setupped && 
            currentNodeState == PlotManager.NodeState.STATE_EXECUTING && 
            !transfering && 
            moving){

			transfering=true;

			mySequence = DOTween.Sequence();

            // A* over walkable cells, with grid distance as the heuristic and a cost of 1 per
            // step. Each returned cell becomes one linear tween lasting CharacterWalkBasicSpeed
            // seconds, so walk time grows with path length.
            IEnumerable<RectPoint> breadcrumbPath = Algorithms.AStar<WorldCell, RectPoint>(WorldGridManager.I.TownGrid, position, Target,
                (p, q) => p.DistanceFrom(q),
                c => c.Walkable, 
                (p, q) => 1f);

            foreach (var breadCrumb in breadcrumbPath) {

                var destination = WorldGridManager.I.Map[breadCrumb];
                var destinationPosition = new Vector3(destination.x, destination.y, transform.position.z);

                mySequence.Append(transform.DOMove(destinationPosition, TownSceneManager.I.CharacterWalkBasicSpeed).SetEase(Ease.Linear));
            }

            // This ease applies to the whole sequence, so the character speeds up at the start and
            // slows near the end despite the linear steps.
            mySequence.SetEase(Ease.InOutQuad);
            // Clearing both flags before Complete lets the next MOVE_TO start a fresh walk.
            mySequence.OnComplete(() => {
                transfering = false;
                moving = false;
                LifePlan.Complete(new ExecutionResult(true));
            });

		}
	}

    /// <summary>
    /// Turns a READY node into EXECUTING. MOVE_TO sets Target, and Update then walks there, even
    /// from where it already stands, a one-cell walk that completes the node;
    /// DO_GENERIC_ACTION starts a timed coroutine. Any other node type is marked EXECUTING with no
    /// work started.
    /// </summary>
    public void EvaluateStep() {

        PlotManager.NodeState currentNodeState = LifePlan.NodeAndState[LifePlan.CurrentNode];

        if (currentNodeState == PlotManager.NodeState.STATE_READY) {
            {
                // Exact type match, so a subclass of ActionNode is only marked EXECUTING.
                if (LifePlan.CurrentNode.GetType() == typeof(ActionNode)) {

                    var action=(ActionNode)LifePlan.CurrentNode;

                    if (action.Action == NPCPlots.KMSActions.MOVE_TO.ToString()){
                        // Parameters are unboxed directly: the location must be a boxed int and
                        // the wait time a boxed float, or the cast throws InvalidCastException.
                        var location = (TownMap.Location) ((int) action.Parameters[0]);
                        Target = TownMap.GetLocation(location);
                        moving = true;
                    }
                    else if (action.Action == NPCPlots.KMSActions.DO_GENERIC_ACTION.ToString()) {
                        var speech = (string) action.Parameters[0];
                        var waitTime = (float) action.Parameters[1];

                        StartCoroutine(DoCrimes(speech, waitTime));
                    }

                }
            }

            // Later EvaluateStep calls skip the node from now on, since they act only on READY
            // nodes.
            LifePlan.NodeAndState[LifePlan.CurrentNode] = PlotManager.NodeState.STATE_EXECUTING;

        }
    }

    /// <summary>
    /// Shows the speech for waitTime seconds with the sprite half transparent, then completes the
    /// node and restores full opacity.
    /// </summary>
    private IEnumerator DoCrimes(string speech,float waitTime) {

        InsideBuilding();

        BalloonChat.text = speech;

        DialogueBalloon.gameObject.SetActive(true);

        yield return new WaitForSeconds(waitTime);

        DialogueBalloon.gameObject.SetActive(false);

        LifePlan.Complete(new ExecutionResult(true));

        OutsideBuilding();

    }

    private void InsideBuilding() {
        Sprite.color = new Color(Sprite.color.r, Sprite.color.g, Sprite.color.b, 0.5f);
    }

    private void OutsideBuilding() {
        Sprite.color = new Color(Sprite.color.r, Sprite.color.g, Sprite.color.b, 1f);
    }
}
