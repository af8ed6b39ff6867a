/*
 * Steps through sprite-sheet cells by shifting and scaling the material's main texture each frame
 * at fps frames per second. After the last cell it hides the renderer, and once the timer passes
 * 0.7 s it deactivates the object and resets the timer and the last shown index.
 */
using UnityEngine;

public class SpriteSheetAnimation : MonoBehaviour
{
	public Renderer rend;
	public Transform trans;	

	private Vector2 offset;

	private Material cached_mat;

	private float timer;

	public int colCount = 3;
	public int rowCount = 3;
	public int totalCells = 9;
	public int fps = 20;

	private int last_index = -1;


	void Awake()
	{
		// Renderer.material returns this renderer's own material instance, so offset changes here
		// do not touch other objects sharing the material.
		cached_mat = rend.material;
	}

	void Update()
	{
		SetSpriteAnimation(colCount, rowCount, totalCells, fps);
	}

	void SetSpriteAnimation(int colCount, int rowCount, int totalCells, int fps)
	{ 
		// Frame number from elapsed time: at fps 20 and timer 0.26, the index is 5.
		int index  = (int)( timer * fps);
		
		if(last_index!=index) {
			// Wraps the frame into the sheet, so with 9 cells frame 10 shows cell 1.
			index = index % totalCells;
			last_index = index;
		
			// Size of every cell
			float sizeX = 1.0f / colCount;
			float sizeY = 1.0f / rowCount;
			Vector2 newSize = new Vector2(sizeX, sizeY);
			
			// split into horizontal and vertical index
			int uIndex = index % colCount;
			int vIndex = index / colCount;
	
			// build offset
			// v coordinate is the bottom of the image in opengl so we need to invert.
			float offsetX = uIndex * newSize.x;
			// Rows count from the top. With a 3x3 sheet, index 4 gives uIndex 1 and vIndex 1, so
			// the offset is (0.333, 0.333).
			float offsetY = (1.0f - newSize.y) - vIndex * newSize.y;
			Vector2 newOffset = new Vector2(offsetX, offsetY);

			cached_mat.SetTextureOffset("_MainTex", newOffset);
			cached_mat.SetTextureScale("_MainTex", newSize);

			if(index==0&&timer==0) {
				rend.enabled = true;
			}
		}

		// Reaching the last cell hides the renderer. Deactivation waits until the timer exceeds
		// 0.7 s.
		if((index+1)>=totalCells) {
			rend.enabled = false;
			
			if(timer>0.7f) {
				gameObject.SetActive(false);
				timer = 0;
				last_index = -1;
				return;
			} 
		}


		timer += Time.deltaTime;
	}
}
