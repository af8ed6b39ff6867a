using UnityEngine;

namespace ReadySprings
{
	/// <summary>
	/// A damped spring. Each Update, stepped by a time delta, pulls the velocity toward the desired
	/// value by the delta from the current one and damps it; the caller moves its value by that
	/// velocity (a direction is turned about it).
	/// </summary>
	public abstract class Spring<T>
	{
		public float strength = 100.0f;
		public float damping = 20.0f;
		public T velocity;
		
		protected abstract T Add( T a, T b );
		protected abstract T Sub( T a, T b );
		protected abstract T Mul( T a, float b );
		
		protected virtual T GetDelta(T desValue, T curValue) {
			return Sub(desValue, curValue);
		}
		
		public T Update(T desValue, T curValue, float deltaTime) {
			T force = Sub(Mul(GetDelta(desValue, curValue), strength), Mul(velocity, damping));
			velocity = Add(velocity, Mul(force, deltaTime));
			return velocity;
		}
	}
	
	public class SpringVec3 : Spring<Vector3>
	{
		protected override Vector3 Add( Vector3 a, Vector3 b ) {
			return a + b;
		}
		
		protected override Vector3 Sub( Vector3 a, Vector3 b ) {
			return a - b;
		}
		
		protected override Vector3 Mul( Vector3 a, float b ) {
			return a * b;
		}
	}
	
	/// <summary>
	/// Delta is per-axis shortest angle from Mathf.DeltaAngle, so 350 to 10 gives 20, not -340, and
	/// never takes the long way round.
	/// </summary>
	public class SpringAngVec3 : SpringVec3
	{
		public bool radianOutput = false;
		
		protected override Vector3 GetDelta(Vector3 desValue, Vector3 curValue) {
			Vector3 temp = new Vector3(
					Mathf.DeltaAngle(curValue.x, desValue.x),
					Mathf.DeltaAngle(curValue.y, desValue.y),
					Mathf.DeltaAngle(curValue.z, desValue.z));
			if(radianOutput) {
				temp*=Mathf.Deg2Rad;
			}
			return temp;
		}
	}
	
	/// <summary>
	/// Delta is the cross product, a rotation axis scaled by the sine of the angle between the two
	/// directions.
	/// </summary>
	public class SpringDirVec3 : SpringVec3 {
		protected override Vector3 GetDelta(Vector3 desValue, Vector3 curValue) {
			return Vector3.Cross(curValue,desValue);
		}
	}
}
