using UnityEngine;

namespace ReadySprings
{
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
