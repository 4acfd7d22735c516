using UnityEngine;

public class ForceBall : MonoBehaviour
{
		public Rigidbody ball;
		public bool bowl;
		
		// Use this for initialization
		void Start ()
		{
				bowl = false;
		}

		// Update is called once per frame
		void Update ()
		{
		}
		
		void FixedUpdate ()
		{
				if (bowl) {
						// Cleared first so each request gives exactly one impulse, applied in a
						// physics step.
						bowl = false;
						ball.AddForce(0, 0, 100, ForceMode.Impulse);
				}
		}
}
