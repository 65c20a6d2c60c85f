/*
 * Connects the town grid to player input and offers spatial queries over it. After the cells are
 * built, InitGrid exposes them as WorldCell values and sets up the town paths. Mouse-up and drag
 * gestures become world positions, then grid points, and a point inside the grid becomes the
 * player's walking target. The query methods find the nearest walkable cell, world-space distance,
 * points in range and a triangle outline traced by A* paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids;
using UnityEngine;
using UnityEngine.EventSystems;

public class WorldGridManager : GridBehaviour<RectPoint> {

	public RectGrid<WorldCell> TownGrid;

	public static WorldGridManager I;
	private float DragStartedAt;

	void Awake() { //Init will run after creation of cells.
		if( I == null ) {
			I = this;
		}
	}

	public override void InitGrid() {
		// Casts the cell values to WorldCell so later code can read fields such as Walkable.
		TownGrid = Grid.CastValues<WorldCell, RectPoint>();
		TownMap.SetupPaths();
	}

	public void OnMouseUp() {
		if( TownSceneManager.I.TownState != TownSceneManager.TownSceneState.RUNNING ) { return; }
		Vector3 pos = GridBuilderUtils.ScreenToWorld( gameObject, Input.mousePosition );
		OnLocationSelected( pos );
	}

	void OnDragStart( DragInfo dinfo ) { //Runs at the beginning of a drag event.
		DragStartedAt = Time.time;
	}

	void OnDragEnd( DragInfo dinfo ) { //Runs at the end of a drag event.
		if( TownSceneManager.I.TownState != TownSceneManager.TownSceneState.RUNNING ) { return; }
		Vector3 pos = GridBuilderUtils.ScreenToWorld( gameObject, dinfo.pos );
		OnLocationSelected( pos );
	}

	void OnDragGoing( DragInfo dinfo ) { //Runs during a drag.
		if( TownSceneManager.I.TownState != TownSceneManager.TownSceneState.RUNNING ) { return; }
		// During a drag the target changes at most about every 0.1 seconds rather than every
		// frame.
		if( Time.time - DragStartedAt > 0.1 ) {
			Vector3 pos = GridBuilderUtils.ScreenToWorld( gameObject, dinfo.pos );
			OnLocationSelected( pos );
			DragStartedAt = Time.time;
		}
	}
	public void OnLocationSelected( Vector2 pos ) {
		// Taps over UI elements are ignored, so pressing a button does not also move the player;
		// Map converts the world position to a grid point.
		if( !EventSystem.current.IsPointerOverGameObject() ) {
			var point = Map[pos];
			OnLocationSelected( point );
		}
	}

	public void OnLocationSelected( RectPoint point ) {
		// Only FROZEN is rejected here, while the input handlers above require RUNNING.
		if( TownSceneManager.I.TownState == TownSceneManager.TownSceneState.FROZEN ) { return; }
		if( TownGrid.Contains( point ) ) {
			PlayerController.I.Target = point;
		}
	}

	/// <summary>
	/// Widens the radius by one per call until some walkable cell has DistanceFrom below it, then
	/// returns the one with the lowest Y, the first found winning ties; past radius 10 it returns
	/// null. With distance 1 only the point itself can qualify.
	/// </summary>
	public RectPoint? GetClosestWalkablePointRec( RectPoint point, int distance ) {
		RectPoint? result = null;
		if( distance > 10 ) { return result; }
		var pointsWithinRadious = from p in TownGrid
								  where p.DistanceFrom( point ) < distance &&
										TownGrid[p].Walkable // can't be a point under a building
								  select p;
		if( pointsWithinRadious.Any() ) {
			foreach( RectPoint item in pointsWithinRadious ) {
				if( result != null && ( item.Y >= result.Value.Y ) ) { continue; }
				result = item;
			}
			return result;
		}
		return GetClosestWalkablePointRec( point, distance + 1 );
	}


	public float EuclideanDistance( RectPoint p, RectPoint q ) {
		// Measured between the cells' world positions, not in grid steps.
		float dx = Map[p].x - Map[q].x;
		float dy = Map[p].y - Map[q].y;
		float distance = Mathf.Sqrt( dx * dx + dy * dy );

		return distance;
	}

	public IEnumerable<RectPoint> GetRange( RectPoint source, int range ) {
		// With unit cost and every cell passable, this returns all grid points within range steps
		// of source.
		return Algorithms.GetPointsInRange( Grid, source, c => true, ( r, q ) => 1, range );
	}

	public IEnumerable<RectPoint> GetConeRange( RectPoint source, RectPoint vertexA, RectPoint vertexB ) {
		// Only the three A* paths between the corners are collected, so the result is the
		// triangle's outline without its interior; the HashSet drops shared points.
		var ShapePoints = new HashSet<RectPoint>();
		var tmp = Algorithms.AStar( Grid, vertexA, vertexB ).ToList();
		var tmp2 = Algorithms.AStar( Grid, source, vertexA ).ToList();
		var tmp3 = Algorithms.AStar( Grid, source, vertexB ).ToList();

		ShapePoints.UnionWith( tmp );
		ShapePoints.UnionWith( tmp2 );
		ShapePoints.UnionWith( tmp3 );

		return ShapePoints;
	}

	void OnEnable() {
		// Handlers are added on enable and removed on disable, so a disabled or destroyed manager
		// gets no gesture events.
		IT_Gesture.onDraggingEndE += OnDragEnd;
		IT_Gesture.onDraggingE += OnDragGoing;
		IT_Gesture.onDraggingStartE += OnDragStart;
	}

	void OnDisable() {
		IT_Gesture.onDraggingEndE -= OnDragEnd;
		IT_Gesture.onDraggingE -= OnDragGoing;
		IT_Gesture.onDraggingStartE -= OnDragStart;
	}
}
