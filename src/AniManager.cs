/*
 * Callbacks that run when an item-effect animation ends, each returning the gameplay UI to its
 * idle state. The red, green, dragon and cross handlers all hide the notice image, disable Undo,
 * re-enable their own item button, set the effect manager's sprite to -1, re-enable the items and
 * unblock input. Dragon and cross then destroy the animation object, while red and green only
 * deactivate it.
 */
using UnityEngine;

public class AniManager : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so the state changes above it take effect
	/// before the object is removed.
	/// </summary>
	public void EndAniDra()
	{
		GamePlayEffectManager.Instance.NotiImg.SetActive(false);
		GamePlayEffectManager.Instance.btnUndo.interactable = false;
		GamePlayEffectManager.Instance.btnDragon.interactable = true;
		GamePlayEffectManager.Instance.sprite = -1;
		GamePlayEffectManager.Instance.EnInteractableItem();
		GamePlay.Instance.isBlockInput = false;
		Destroy(gameObject);
	}

	public void EndAniRed()
	{
		GamePlayEffectManager.Instance.NotiImg.SetActive(false);
		GamePlayEffectManager.Instance.btnUndo.interactable = false;
		GamePlayEffectManager.Instance.btnRed.interactable = true;
		GamePlayEffectManager.Instance.sprite = -1;
		// Unlike EndAniDra and EndCross, this deactivates the object and keeps it in the scene.
		gameObject.SetActive(false);
		GamePlayEffectManager.Instance.EnInteractableItem();
		GamePlay.Instance.isBlockInput = false;
	}

	public void EndCross()
	{
		GamePlayEffectManager.Instance.NotiImg.SetActive(false);
		GamePlayEffectManager.Instance.btnUndo.interactable = false;
		GamePlayEffectManager.Instance.btnCross.interactable = true;
		GamePlayEffectManager.Instance.sprite = -1;
		GamePlayEffectManager.Instance.EnInteractableItem();
		GamePlay.Instance.isBlockInput = false;
		Destroy(gameObject);
	}

	public void EndAniGreen()
	{
		GamePlayEffectManager.Instance.NotiImg.SetActive(false);
		GamePlayEffectManager.Instance.btnUndo.interactable = false;
		GamePlayEffectManager.Instance.btnGreen.interactable = true;
		GamePlayEffectManager.Instance.sprite = -1;
		gameObject.SetActive(false);
		GamePlayEffectManager.Instance.EnInteractableItem();
		GamePlay.Instance.isBlockInput = false;
	}

	/// <summary>
	/// Only removes the object; the buttons, the sprite value and the input block stay unchanged.
	/// </summary>
	public void EndAniGod()
	{
		Destroy(gameObject);
	}
}
