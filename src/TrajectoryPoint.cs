/*
 * Holds the data for one trajectory point: its index, its UI RectTransform and Button, its
 * starting position and its current position.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class TrajectoryPoint
{
	public TrajectoryPoint(int idx, RectTransform transform, Button button, Vector2 initPos)
	{
		this.index = idx;
		this.pointTransform = transform;
		this.pointButton = button;
		this.initialPosition = initPos;
		// Both positions begin equal, so currentPosition only differs from initialPosition once it
		// is changed elsewhere.
		this.currentPosition = initPos;
	}

	public int index;

	public RectTransform pointTransform;

	public Button pointButton;

	public Vector2 initialPosition;

	public Vector2 currentPosition;
}
