/*
 * On Awake, gives each renderer material the queue at the same index in m_queues; materials or
 * entries beyond the shorter array are left alone.
 */
using UnityEngine;

[AddComponentMenu("Rendering/SetRenderQueue")]
public class Set_Render_Queue_script : MonoBehaviour
{
	[SerializeField]
	protected int[] m_queues = new int[]
	{
		3000
	};

	protected void Awake()
	{
		Material[] materials = base.GetComponent<Renderer>().materials;
		for (int i = 0; i < materials.Length && i < this.m_queues.Length; i++)
		{
			materials[i].renderQueue = this.m_queues[i];
		}
	}
}
