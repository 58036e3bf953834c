/*
 * Turns the first touch into swipe directions and raises the static Swipe event, which other
 * classes subscribe to. Each frame, Update runs the limited variant with angle -30 and a start
 * band of -10 to 1200. In that variant the touch's start and end points go through
 * PositionUtil.PoitFromOxyToOXY with the angle. On release, the gesture counts if it took under
 * maxSwipeTime and moved more than minSwipeDist on either converted axis. The larger axis picks
 * the direction and its sign picks the side. The other detectors share the same fields and logic,
 * and KeyboardDetect maps arrow keys instead of touches.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InputManager : Singleton<InputManager>
{
	/// <summary>
	/// Static, so it is shared by all instances and keeps each handler until that handler removes
	/// itself.
	/// </summary>
	public static event Action<SwipeDirection> Swipe;

	private float startTime;
	private Vector2 startPos;
	private bool couldBeSwipe;
	private SwipeDirection lastSwipe;
	private float lastSwipeTime;
	private bool isMouseDown;
	private float comfortZone = 500;

	/// <summary>
	/// Measured in the same units as the positions compared: raw touch pixels in TouchDetect and
	/// converted units in the angle variants. maxSwipeTime is in scaled seconds from Time.time.
	/// </summary>
	public float minSwipeDist = 15;
	public float maxSwipeTime = 0.8f;

	public void Update ()
	{
        // Only the limited detector runs each frame; swipes whose converted start y falls outside
        // -10 < y < 1200 raise no event.
        TouchDetectWithAngleAndLimited(-30,-10,1200);
    }

	public void KeyboardDetect()
	{
		// Keys are checked in order, so if several go down in one frame Down wins, then Up, Right
		// and Left. The event is raised on every call, carrying None when no arrow key went down.
		SwipeDirection direction = SwipeDirection.None;

		if (Input.GetKeyDown(KeyCode.LeftArrow)) {
			direction = SwipeDirection.Left;
		}
		if (Input.GetKeyDown(KeyCode.RightArrow)) {
			direction = SwipeDirection.Right;
		}
		if (Input.GetKeyDown(KeyCode.UpArrow)) {
			direction = SwipeDirection.Up;
		}
		if (Input.GetKeyDown(KeyCode.DownArrow)) {
			direction = SwipeDirection.Down;
		}

		if (Swipe != null) {
			Swipe(direction);
            Debug.Log(direction);
		}
	}

	private void TouchDetect()
	{
		if (Input.touchCount > 0) {
			// Only the first touch is read; any others are ignored.
			var touch = Input.touches[0];

			switch (touch.phase) {
			case TouchPhase.Began:
				lastSwipe = SwipeDirection.None;
				lastSwipeTime = 0;
				couldBeSwipe = true;
				startPos = touch.position;
				startTime = Time.time;
				break;
			case TouchPhase.Moved:
				if (Mathf.Abs(touch.position.x - startPos.x) > comfortZone || Mathf.Abs(touch.position.y - startPos.y) > comfortZone) {
					couldBeSwipe = false;
				}
				break;
			case TouchPhase.Ended:
				// Time.time is scaled, so slow motion or a pause changes the measured swipe time.
				float swipeTime = Time.time - startTime;

				// Each pair of vectors differs on one axis only, so the magnitude is just the
				// absolute difference of that coordinate.
				float swipeDistance_y = (new Vector3(0, touch.position.y, 0) - new Vector3(0, startPos.y, 0)).magnitude;
				float swipeDistance_x = (new Vector3(0, touch.position.x, 0) - new Vector3(0, startPos.x, 0)).magnitude;
				if (swipeTime < maxSwipeTime) {
					if (swipeDistance_x > minSwipeDist || swipeDistance_y > minSwipeDist) {
						// A tie goes to the vertical branch. For example, start (100, 200), end
						// (160, 210) and 0.2 s give dx 60, which is over 15 and over dy 10; the
						// sign is +1, so the swipe is Right.
						if (swipeDistance_x > swipeDistance_y) {
							var sign = Mathf.Sign(touch.position.x - startPos.x);
							if (sign > 0) {
								lastSwipe = SwipeDirection.Right;
							} else if (sign < 0) {
								lastSwipe = SwipeDirection.Left;
							}
						} else {
							var sign = Mathf.Sign(touch.position.y - startPos.y);
							if (sign < 0) {
								lastSwipe = SwipeDirection.Down;
							} else if (sign > 0) {
								lastSwipe = SwipeDirection.Up;
							}
						}
						lastSwipeTime = Time.time;
						if (Swipe != null) {
							Swipe(lastSwipe);
						}
					}
				}
				break;
			}
		}
	}
    private void TouchDetectWithAngle(float alpha)
    {
        if (Input.touchCount > 0)
        {
            var touch = Input.touches[0];

            switch (touch.phase)
            {
                case TouchPhase.Began:
                    lastSwipe = SwipeDirection.None;
                    lastSwipeTime = 0;
                    couldBeSwipe = true;
                    // The start point is converted here and the end point at Ended, so both
                    // distances are measured in the converted frame.
                    startPos = PositionUtil.PoitFromOxyToOXY(touch.position, alpha);
                    startTime = Time.time;
                    break;
                case TouchPhase.Moved:
                    if (Mathf.Abs(touch.position.x - startPos.x) > comfortZone || Mathf.Abs(touch.position.y - startPos.y) > comfortZone)
                    {
                        couldBeSwipe = false;
                    }
                    break;
                case TouchPhase.Ended:
                    Vector3 newPosition = PositionUtil.PoitFromOxyToOXY(touch.position, alpha);
                    float swipeTime = Time.time - startTime;

                    float swipeDistance_y = (new Vector3(0, newPosition.y, 0) - new Vector3(0, startPos.y, 0)).magnitude;
                    float swipeDistance_x = (new Vector3(newPosition.x,0,0) - new Vector3(startPos.x,0, 0)).magnitude;
                    if (swipeTime < maxSwipeTime)
                    {
                        if (swipeDistance_x > minSwipeDist || swipeDistance_y > minSwipeDist)
                        {
                            if (swipeDistance_x > swipeDistance_y)
                            {
                                var sign = Mathf.Sign(newPosition.x - startPos.x);
                                if (sign > 0)
                                {
                                    lastSwipe = SwipeDirection.Right;
                                }
                                else if (sign < 0)
                                {
                                    lastSwipe = SwipeDirection.Left;
                                }
                            }
                            else
                            {
                                var sign = Mathf.Sign(newPosition.y - startPos.y);
                                if (sign < 0)
                                {
                                    lastSwipe = SwipeDirection.Down;
                                }
                                else if (sign > 0)
                                {
                                    lastSwipe = SwipeDirection.Up;
                                }
                            }
                            lastSwipeTime = Time.time;

                            if (Swipe != null)
                            {
                                Swipe(lastSwipe);
                            }
                        }
                    }
                    break;
            }
        }
    }
    private void TouchDetectWithAngleAndLimited(float alpha,float fromY,float toY)
    {
        if (Input.touchCount > 0)
        {
            var touch = Input.touches[0];

            switch (touch.phase)
            {
                case TouchPhase.Began:
                    lastSwipe = SwipeDirection.None;
                    lastSwipeTime = 0;
                    couldBeSwipe = true;
                    startPos = PositionUtil.PoitFromOxyToOXY(touch.position, alpha);
                    startTime = Time.time;
                    break;
                case TouchPhase.Moved:
                    if (Mathf.Abs(touch.position.x - startPos.x) > comfortZone || Mathf.Abs(touch.position.y - startPos.y) > comfortZone)
                    {
                        couldBeSwipe = false;
                    }
                    break;
                case TouchPhase.Ended:
                    Vector3 newPosition = PositionUtil.PoitFromOxyToOXY(touch.position, alpha);
                    float swipeTime = Time.time - startTime;

                    float swipeDistance_y = (new Vector3(0, newPosition.y, 0) - new Vector3(0, startPos.y, 0)).magnitude;
                    float swipeDistance_x = (new Vector3(newPosition.x,0,0) - new Vector3(startPos.x,0, 0)).magnitude;
                    if (swipeTime < maxSwipeTime)
                    {
                        if (swipeDistance_x > minSwipeDist || swipeDistance_y > minSwipeDist)
                        {
                            if (swipeDistance_x > swipeDistance_y)
                            {
                                var sign = Mathf.Sign(newPosition.x - startPos.x);
                                if (sign > 0)
                                {
                                    lastSwipe = SwipeDirection.Right;
                                }
                                else if (sign < 0)
                                {
                                    lastSwipe = SwipeDirection.Left;
                                }
                            }
                            else
                            {
                                var sign = Mathf.Sign(newPosition.y - startPos.y);
                                if (sign < 0)
                                {
                                    lastSwipe = SwipeDirection.Down;
                                }
                                else if (sign > 0)
                                {
                                    lastSwipe = SwipeDirection.Up;
                                }
                            }
                            lastSwipeTime = Time.time;

                            // The direction is still computed and stored for every qualifying
                            // swipe; only raising the event depends on the converted start y being
                            // strictly between fromY and toY.
                            if (Swipe != null && startPos.y > fromY && startPos.y < toY)
                            {
                                Swipe(lastSwipe);
                            }
                        }
                    }
                    break;
            }
        }
    }
}
