/*
 * Each frame, in play and edit mode, sets the y of floorAndDecor objects from their bounds height:
 * layer 13 objects to +half, layer 8 objects to -half with groundMat applied.
 */
using UnityEngine;

[ExecuteInEditMode]
public class floor_script : MonoBehaviour
{
	private GameObject[] g;
	public Material groundMat;
		
	private void Start()
	{
		// The list is taken once, so objects tagged later are not moved.
		this.g = GameObject.FindGameObjectsWithTag("floorAndDecor");
	}

	private void Update()
	{
		this.replaceObj();
	}
	
	
	
	private void replaceObj()
	{
		int i = 0;
		int num = this.g.Length;
		while (i < num)
		{
			if (this.g[i].layer == 13)
			{
				this.g[i].transform.position = new Vector3(this.g[i].transform.position.x, this.g[i].GetComponent<Renderer>().bounds.size.y * 0.5f, this.g[i].transform.position.z);
				i++;
				continue;
			}
			if (this.g[i].layer == 8)
			{
				this.g[i].transform.position = new Vector3(this.g[i].transform.position.x, this.g[i].GetComponent<Renderer>().bounds.size.y * -0.5f, this.g[i].transform.position.z);
				this.g[i].GetComponent<Renderer>().material = this.groundMat;
			}
			i++;
		}
	}
}
