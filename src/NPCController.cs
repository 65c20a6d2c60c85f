/*
 * Wanders a character between random grid cells. Once the town is RUNNING, the first frame takes
 * the current position as Target. Each later frame either starts a tween toward Target or, on
 * arrival, picks a new random cell and turns to face it. The animator's integer State also acts as
 * a guard: it is 1 while a tween runs and 0 after it completes, so only one move is issued at a
 * time.
 */
using System;
using System.Linq;
using DG.Tweening;
using Gamelogic.Grids;
using UnityEngine;
using Random=UnityEngine.Random;

public class NPCController: MonoBehaviour {

    private Vector3 _target ;

    public SpriteRenderer Sprite;

    public Animator Anim;

    public int Agility = 1;

    public Vector3 Target {

        get {
            return _target;

        }

        set {
            if (_target != value) {
                _target = value;
            }

        }
    }

    bool setupped;

    private void Awake(){

        // First throws unless a child SpriteRenderer is named Sprite.
        Sprite = GetComponentsInChildren<SpriteRenderer>().First(x => x.name == "Sprite");
        Anim   = GetComponentInChildren<Animator>();

    }

    private void Setup() {
        Target = transform.localPosition;
        setupped=true;
    }

    void Update() {

        if (TownSceneManager.I.TownState != TownSceneManager.TownSceneState.RUNNING) {
            return;
        }
        if(!setupped){
            this.Target = transform.localPosition;
            this.setupped=true;
            return;
        }
        if (setupped) {

            if (transform.localPosition != Target) {
                if (Anim.GetInteger("State") == 0) {
                    Anim.SetInteger("State", 1);
                    // Duration grows with grid distance and shrinks with Agility: speed 0.5,
                    // distance 6 and Agility 2 give 1.5 seconds.
                    int distance = WorldGridManager.I.Map[transform.localPosition].DistanceFrom(WorldGridManager.I.Map[Target]);
                    transform.DOLocalMove(Target,
                        TownSceneManager.I.CharacterWalkBasicSpeed * distance / Agility)
                             .OnComplete(() => {
                                 Anim.SetInteger("State", 0);
                             });
                }
            }
            else{
                // Integer Random.Range excludes its upper bound, so columns run from 1 to 24 and
                // rows from 1 to 19.
                Target=WorldGridManager.I.Map[new RectPoint(UnityEngine.Random.Range(1,25),
                                                            UnityEngine.Random.Range(1,20))];
                RotateTo(Target);
            }
        }
    }

    public void RotateTo(Vector2 pos){
        
        // Angle from the current world position to Target, converted from radians to degrees and
        // applied as a rotation about Z.
        float AngleRad = Mathf.Atan2(Target.y - transform.position.y, Target.x - transform.position.x);
        
        float AngleDeg = (180 / Mathf.PI) * AngleRad;
        
        transform.rotation = Quaternion.AngleAxis(AngleDeg, Vector3.forward); 
        
    }

}
