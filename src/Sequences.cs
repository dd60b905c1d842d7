/*
 * Builds a two-second sequence: a move to y 2 with a rotation, then a Y scale. A relative X move
 * of 4 is inserted at time 0 and spans the whole length, and the sequence plays four yoyo loops.
 */
using UnityEngine;
using DG.Tweening;

public class Sequences : MonoBehaviour
{
	public Transform target;

	void Start()
	{
		Sequence mySequence = DOTween.Sequence();
		mySequence.Append( target.DOMoveY(2, 1) );
		mySequence.Join( target.DORotate(new Vector3(0, 135, 0), 1) );
		mySequence.Append( target.DOScaleY(0.2f, 1) );
		// `Duration()` is 2 at this point, from two appended one-second steps.
		mySequence.Insert( 0, target.DOMoveX(4, mySequence.Duration()).SetRelative() );
		mySequence.SetLoops(4, LoopType.Yoyo);
	}
}
