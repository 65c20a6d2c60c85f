/*
 * Drives the player figure across the town grid and reports when it enters a named location.
 * Assigning Target snaps blocked cells to a nearby walkable one. Once Setup has run and the town
 * is RUNNING, each Update maps the player's position to a grid cell, raises the building event on
 * reaching a new location, and plans an A* path to Target when needed. That path is played as a
 * DOTween sequence tagged "playerTween", and the sequence's completion clears Transfering.
 * Clicking the player opens the personal space panel.
 */
using System.Linq;
using DG.Tweening;
using Gamelogic.Grids;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public delegate void PlayerEnteredBuildingAction(TownMap.Location location);
    /// <summary>
    /// Raised from Update when the player reaches a new named location while State is
    /// RAISING_EVENTS, and without any State check from PlayerEnteredBuilding.
    /// </summary>
    public event PlayerEnteredBuildingAction PlayerEnteredBuildingEvent;
    
    public string PlayerName = "Maria";

    public string PlayerBio = string.Empty;
    
    public SpriteRenderer Sprite;
    public Animator Anim;
    private bool setupped = false;
    
    /// <summary>
    /// RAISE_EVENT_SUSPENDED mutes the building events raised in Update; Update sets RAISING_EVENTS
    /// back whenever it replans a path.
    /// </summary>
    public enum PlayerState
    {
        RAISE_EVENT_SUSPENDED,
        RAISING_EVENTS,
    }

    public PlayerState State = PlayerState.RAISING_EVENTS;

    public bool Transfering = false;
    private RectPoint[] transferPath;
    public TownMap.Location LastBeenAt;
    public NPC LastMet;
    public RectPoint LastDetectedAt;

    public RectPoint Target
    {
        get { return target; }
        // Assigning the current value does nothing. A walkable cell is taken as-is; a blocked one
        // is replaced by GetClosestWalkablePointRec's result with 1, and if that finds nothing the
        // old target stays. A point with no cell is only logged.
        set
        {
            if (target != value)
            {
                var cell = WorldGridManager.I.TownGrid[value];

                if (cell != null )
                {
                    if (cell.Walkable)
                    {
                        target = value;
                    }
                    else
                    {
                        var closestPoint = WorldGridManager.I.GetClosestWalkablePointRec(value, 1);
                        
                        if (closestPoint.HasValue)
                        {
                            target = closestPoint.Value;
                        }
                    }
                }
                else
                {
                    Debug.Log("cell null at " + value);
                }
            }
        }
    }

    public static PlayerController I;

    private RectPoint target;

    void Awake()
    {
        if (I == null)
        {
            I = this;
        }
        // First throws if no child SpriteRenderer is named Person.
        Sprite = GetComponentsInChildren<SpriteRenderer>().First(x => x.name == "Person");
    }

    public void Setup(RectPoint initialPoint)
    {
        // Goes through the setter, so a blocked initialPoint may be snapped to a walkable
        // neighbour. LastDetectedAt copies that snapped result, while the position uses the raw
        // initialPoint.
        Target = initialPoint;
        LastDetectedAt = Target;
        transform.position = WorldGridManager.I.Map[initialPoint];
        // Update does nothing until this flag is set.
        setupped = true;
        var trail = GetComponentInChildren<TrailRenderer>();
        trail.sortingLayerName = "Default";
        trail.sortingOrder = 3;
    }

    void Update()
    {
        if (TownSceneManager.I.TownState != TownSceneManager.TownSceneState.RUNNING)
        {
            return;
        }
        if (setupped)
        {
            // The location checks below run only when this cell differs from the last one seen.
            var detectedAt = WorldGridManager.I.Map[transform.localPosition];

            if (LastDetectedAt != detectedAt)
            {
                LastDetectedAt = detectedAt;

                var loc = TownMap.FindLocation(detectedAt);
                // LastBeenAt is not cleared in MIDDLE_OF_NOWHERE, so leaving a location and
                // returning to it raises no second event. It is also updated while events are
                // suspended, so a location entered then won't fire later.
                if (loc != TownMap.Location.MIDDLE_OF_NOWHERE && LastBeenAt != loc)
                {
                    if (loc != TownMap.Location.MIDDLE_OF_NOWHERE && State == PlayerState.RAISING_EVENTS)
                    {
                        PlayerEnteredBuildingEvent.Invoke(loc);
                    }

                    LastBeenAt = loc;
                }
            }

            if (detectedAt != Target)
            {
                // A running path is kept when the target still lies on it. Otherwise the old tween
                // is killed and A* replans from the current cell, using grid distance as
                // heuristic, walkable cells only and a cost of 1 per step.
                if (!Transfering || !transferPath.Contains(target))
                {
                    State = PlayerState.RAISING_EVENTS;
                    DOTween.Kill("playerTween");
                    Transfering = false;
                    var path = Algorithms.AStar(WorldGridManager.I.TownGrid, detectedAt, Target,
                        (p, q) => p.DistanceFrom(q), c => c.Walkable, (p, q) => 1);

                    if (path != null && path.Any())
                    {
                        transferPath = path.ToArray();
                        Transfering = true;
                        // Each path point becomes one linear move lasting PlayerWalkBasicSpeed,
                        // chained in order. The shared id lets the next replan kill the sequence.
                        var playerTween = DOTween.Sequence().SetId("playerTween");

                        foreach (var point in path)
                        {
                            var pos = WorldGridManager.I.Map[point];
                            var posV3 = new Vector3(pos.x, pos.y, transform.position.z);

                            playerTween.Append(
                                transform.DOMove(posV3,
                                    TownSceneManager.I
                                        .PlayerWalkBasicSpeed)
                                    .
                                    SetEase(Ease.Linear));
                        }

                        // Clearing Transfering on completion makes the next Update replan if the
                        // player is still not on Target.
                        playerTween.SetEase(Ease.InOutSine)
                            .OnComplete(
                                () => { Transfering = false; });
                    }
                }
            }
        }
    }

    public void NPCMetPlayerEvent(NPC npc)
    {
    }

    public void OnMouseDown()
    {
        PersonalSpace();
    }

    public void PersonalSpace()
    {
        // Opens the personal space only when it is not already active and the town is not FROZEN.
        if (!TownSceneManager.I.PersonalSpaceManager.gameObject.activeSelf && TownSceneManager.I.TownState != TownSceneManager.TownSceneState.FROZEN)
        {
            TownSceneManager.I.PersonalSpaceManager.Activate();
        }
    }

    public void PlayerEnteredBuilding(TownMap.Location location)
    {
        PlayerEnteredBuildingEvent.Invoke(location);
    }
}
