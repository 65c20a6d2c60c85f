using UnityEngine;

public class GameSession : MonoBehaviour {

    public int MySelfOld;
    private int _MySelf;
    public int MySelf {

        get { return _MySelf; }
        set {

            MySelfOld = _MySelf;
            _MySelf = value;
            RecomputeOverallState();
        }
    }

    public int SchoolOld;
    private int _School;
    public int School {

        get { return _School; }
        set {

            SchoolOld = _School;
            _School = value;
            RecomputeOverallState();
        }
    }

    public int FriendsOld;
    private int _Friends;
    public int Friends {

        get { return _Friends; }
        set {

            FriendsOld = _Friends;
            _Friends = value;
            RecomputeOverallState();
        }
    }

    public int FamilyOld;
    private int _Family;
    public int Family {

        get { return _Family; }
        set {

            FamilyOld = _Family;
            _Family = value;
            RecomputeOverallState();
        }
    }

    public int PercHappiness;

    public int PositivelySolvedProblems = 0;

    public TT.FinNum OverallUnhappiness;

    public static GameSession I;

    //-------------------------------------------------
    // Initialization Functions
    //-------------------------------------------------
    #region Initialization

 private void Awake() {

     if (I == null) {

         I = this;
     }
 }

    #endregion
 
    //-------------------------------------------------
    // Private Functions
    //-------------------------------------------------
    #region Private
    private void RecomputeOverallState() {

        int total = MySelf + School + Friends + Family;
        // The sum is divided by 36, lowered by 0.01, then scaled by 100 and truncated toward zero.
        // A total of 36 gives about 0.99 and so a percentage near 99; a total of 18 gives one near
        // 49.
        float p = ((float)total / 36f) - 0.01f;
        PercHappiness = (int)(p * 100);
    }

    #endregion
}
