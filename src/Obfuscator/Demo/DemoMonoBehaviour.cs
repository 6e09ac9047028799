/*
 * On Awake, starts MyCoroutine four ways, by name and by iterator, with and without an argument;
 * the float form yields one frame per 0.1 step until the value drops below zero.
 */
namespace Obfuscator.Demo
{
	using System.Collections;
	using UnityEngine;

	public class DemoMonoBehaviour : MonoBehaviour
	{
		private string _coroutineName = "MyCoroutine";

		private void Awake()
		{
			this.StartCoroutine("MyCoroutine");
			this.StartCoroutine("MyCoroutine", 12345f);
			this.StartCoroutine(this.MyCoroutine());
			this.StartCoroutine(this.MyCoroutine(12345f));
		}

		private IEnumerator MyCoroutine()
		{
			yield return null;
		}

		private IEnumerator MyCoroutine(float _Parameter)
		{
			float t = _Parameter;
			while (t >= 0f)
			{
				yield return null;
				t -= 0.1f;
			}
		}
	}
}
