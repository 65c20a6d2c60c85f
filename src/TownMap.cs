using System.Collections.Generic;
using Gamelogic.Grids;

/// <summary>
/// The town's layout on its 26 x 21 grid. Each place is a building cell, which is not walkable,
/// with its door on the walkable cell just below it. Doors sit just off the roads, two or more
/// cells apart, so a walk between two places crosses no third door.
/// </summary>
public static class TownMap {

    /// <summary>
    /// The last four are activities of the personal space, which are not on the map.
    /// </summary>
    public enum Location {
        NONE,
        MIDDLE_OF_NOWHERE,
        HOME,
        SCHOOL,
        SCHOOL_YARD,
        SPORT_YARD,
        SOCIAL_CENTER,
        POLICE,
        PUB,
        PLAZA,
        COMMERCIAL_CENTER,
        HOSPITAL,
        TOMS_HOUSE,
        CINDYS_HOUSE,
        DANNYS,
        GRANNY,
        COOL_GUY,
        SOCIAL_NETWORK_ACTIVITY,
        CURATE_MY_LOOKS,
        USE_SMARTPHONE,
        MOVIES_MUSIC_READING
    }

    // Roads run along these rows, from x 1 to 24, and these columns, from y 2 to 14.
    static readonly int[] RoadRows = { 2, 8, 14 };
    static readonly int[] RoadColumns = { 1, 12, 24 };

    /// <summary>
    /// The building cell of each place; its door is the cell below, next to a road.
    /// </summary>
    static readonly Dictionary<Location, RectPoint> Buildings = new Dictionary<Location, RectPoint> {
        { Location.HOME, new RectPoint(4, 4) },
        { Location.TOMS_HOUSE, new RectPoint(8, 4) },
        { Location.CINDYS_HOUSE, new RectPoint(15, 4) },
        { Location.DANNYS, new RectPoint(18, 4) },
        { Location.GRANNY, new RectPoint(21, 4) },
        { Location.SOCIAL_CENTER, new RectPoint(4, 10) },
        { Location.POLICE, new RectPoint(8, 10) },
        { Location.PUB, new RectPoint(15, 10) },
        { Location.PLAZA, new RectPoint(18, 10) },
        { Location.COMMERCIAL_CENTER, new RectPoint(21, 10) },
        { Location.SCHOOL, new RectPoint(4, 16) },
        { Location.SCHOOL_YARD, new RectPoint(8, 16) },
        { Location.SPORT_YARD, new RectPoint(15, 16) },
        { Location.HOSPITAL, new RectPoint(18, 16) },
        { Location.COOL_GUY, new RectPoint(21, 16) }
    };

    //-------------------------------------------------
    // Public Functions
    //-------------------------------------------------
    #region Public

    /// <summary>
    /// Makes the roads and the doors walkable on WorldGridManager's town grid.
    /// </summary>
    public static void SetupPaths() {

        var grid = WorldGridManager.I.TownGrid;

        foreach (int y in RoadRows) {

            for (int x = RoadColumns[0]; x <= RoadColumns[RoadColumns.Length - 1]; x++) {

                grid[new RectPoint(x, y)].Walkable = true;
            }
        }
        foreach (int x in RoadColumns) {

            for (int y = RoadRows[0]; y <= RoadRows[RoadRows.Length - 1]; y++) {

                grid[new RectPoint(x, y)].Walkable = true;
            }
        }
        foreach (var location in Buildings.Keys) {

            grid[GetLocation(location)].Walkable = true;
        }
    }

    /// <summary>
    /// The place whose door is at the point, else MIDDLE_OF_NOWHERE.
    /// </summary>
    public static Location FindLocation(RectPoint point) {

        foreach (var location in Buildings.Keys) {

            if (GetLocation(location) == point) {

                return location;
            }
        }
        return Location.MIDDLE_OF_NOWHERE;
    }

    /// <summary>
    /// The door of a place on the map.
    /// </summary>
    public static RectPoint GetLocation(Location location) {

        var building = Buildings[location];
        return new RectPoint(building.X, building.Y - 1);
    }

    public static RectPoint PoliceStation() {

        return GetLocation(Location.POLICE);
    }

    public static RectPoint Plaza() {

        return GetLocation(Location.PLAZA);
    }

    public static RectPoint School() {

        return GetLocation(Location.SCHOOL);
    }

    public static RectPoint Pub() {

        return GetLocation(Location.PUB);
    }

    public static RectPoint Home() {

        return GetLocation(Location.HOME);
    }

    public static RectPoint TomsHouse() {

        return GetLocation(Location.TOMS_HOUSE);
    }

    #endregion
}
