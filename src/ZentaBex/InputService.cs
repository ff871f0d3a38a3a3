/*
 * Each GetInput call reads the fire button and mouse button 0 and returns the move field filled
 * from them. While the button is held, it gives the world-space drag delta since the previous call
 * and that delta divided by the elapsed time. When the button is released, tracking resets and all
 * motion values go to zero.
 */
using UnityEngine;

namespace ZentaBex{
	public class InputService : MonoBehaviour
	{

		public Camera cam;
		/// <summary>
		/// -1 marks that there is no previous sample, as after Start or a release.
		/// </summary>
		private float mousePrevX;
		private float mousePrevY;

		private Move move;


		/// <summary>
		/// Time.time of the previous sample, used to turn deltas into velocities.
		/// </summary>
		private float LastTime;

		// Use this for initialization
		void Start () {
			if (cam == null) {
				cam = Camera.main;
			}

			mousePrevX=mousePrevY=-1;
			move.dx=0;
			move.dy=0;
			move.vx=0;
			move.vy=0;

		}


		public Move GetInput()
		{
			// Check fire button
			if (Input.GetButton ("Fire1"))
				move.pressed = true;
			else
				move.pressed = false;

			// Check MOUSE
			if (Input.GetMouseButton (0)) {
				// Using the near clip plane as z makes ScreenToWorldPoint return a point on that
				// plane in world units.
				Vector3 mousePos = cam.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, cam.nearClipPlane));

				// The first sample of a press only records the position, so motion stays at the
				// zeroed values.
				if (mousePrevX != -1) {
					move.dx = mousePos.x - mousePrevX;
					move.dy = mousePos.y - mousePrevY;
					// For example, dx of 0.2 over 0.02 s gives vx 10; two calls in one frame give
					// a deltaTime of 0, and float division then yields infinity or NaN.
					float deltaTime = Time.time - LastTime;
					move.vx = move.dx / deltaTime;
					move.vy = move.dy / deltaTime;
				} 

				mousePrevX = mousePos.x;
				mousePrevY = mousePos.y;
				LastTime = Time.time;


			} else {
				// Releasing clears the previous sample, so the next press starts fresh instead of
				// jumping from the old position.
				mousePrevX=mousePrevY=-1;
				move.dx=0;
				move.dy=0;
				move.vx=0;
				move.vy=0;
			}

			return move;
		}
	}
}
