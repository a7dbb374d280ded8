/*
 * Plain data for one world square: World sets Bounds, and the grid reads the flags and contents to
 * colour it.
 */
using UnityEngine;

public class Cell {
	public bool deep;
	public bool high;
	public bool OutOfBuildArea;
	public bool deleteRestricted;
	public bool buildRestricted;
	public UniqueList<Deletable> deletables = new UniqueList<Deletable>();
	public RailPair RailPair = new RailPair();
	public City City;
	public Bounds Bounds;
}
