using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Cart manager.
/// Loads the different cart types available
/// and sets them up for use by retrieving
/// a copy with a simple method
/// </summary>

public class CartManager : MonoBehaviour {
	static CartManager mInstance;
	public DwarfSelector dwarfSelector;
	[SerializeField] CartBase[] cartPrefabs;
	
	public Date[] releaseDates;
	
	// Available carts means carts unlocked for the player
	CartBase[] availableCarts;
	
	// What we will need the Original carts for
	// - Displaying them on the shopping
	int finalCartIndex;
	
	// Dwarfs unlocked
	int dwarfsUnlocked = 7;
	
	public static CartManager instance{
		get{
			return mInstance;
		} private set {
			mInstance = value;
		}
	}
	
	// Amount of dwarfs that the user has unlocked
	public int DwarfsUnlocked {
		get {
			return dwarfsUnlocked;
		} set {
			dwarfsUnlocked = value;
		}
	}
	
	
	// Do you have a new cart that is not selected
	public bool NewDwarf{
		get;set;
	}
	
	// Have you collected a dwarf that is forbidden to you?
	public bool ForbiddenDwarf{
		get;set;
	}
	
	void Awake(){
		// A second manager destroys itself, so the first one and its pool stay in use across
		// levels.
		if(mInstance != null){
			Destroy(gameObject);
			return;
		} else {
			instance = this;
			
			// We need to find input for new cart types
			LookForNewDwarfs();
			dwarfSelector.CreateDwarfs(cartPrefabs);
			
			// Every cart goes back to the pool before each game starts.
			GameManager.onPreStartGame += ReleaseAllCarts;
			
			ScheduleNotifications();
		}
	}
	
	public void ScheduleNotifications(){
	}
	
	void ScheduleNotification(int index, DateTime today){
	}
	
	void RescheduleNotifications(int firstViolator){
	}
	
	void CancelNotifications(){
	}
	
	void MakeCarts(){
		List<CartBase> existingCarts = new List<CartBase>();
		if(availableCarts != null)
			existingCarts.AddRange(availableCarts);
		
		// The pool can only grow: existing instances keep their slots and new ones are made only
		// for indices past them. cartPrefabs must hold at least dwarfsUnlocked entries.
		availableCarts = new CartBase[dwarfsUnlocked];	
		// Activate all dwarfs so the user can play with them for now
		for(int i=0; i<dwarfsUnlocked; i++){
			if(i < existingCarts.Count){
				availableCarts[i] = existingCarts[i];
			} else {
				// Spawned out of sight at y -100 and spread 5 units apart on x.
				availableCarts[i] = (Instantiate(cartPrefabs[i].gameObject, -Vector3.up * 100f + Vector3.right * 5f * i, Quaternion.identity) as GameObject).GetComponent<CartBase>();
				// The instance is renamed to the prefab name because name lookups in GetCart and
				// SetFinalCart match on it.
				availableCarts[i].gameObject.name = cartPrefabs[i].gameObject.name;
				availableCarts[i].Unlocked = true;
			}
		}
	}
	
	void OnDestroy(){
		// In case that I am the instance, remove it
		// so that when the next levels comes I can take it
		if(instance == this){
			instance = null;
			GameManager.onPreStartGame -= ReleaseAllCarts;
		}
	}
	
	// POOL MANAGING FUNCTIONS
	// They won't be required if we just use regular instantiation
	// and destruction
	// ------------------------------------------------------
	// We just let go of all carts to the pool
	void ReleaseAllCarts(){
		foreach(CartBase cart in availableCarts){
			ReleaseCart(cart);
		}
	}
	//------------------------------------------------------
	// END OF POOL MANAGING FUNCTIONS
	
	
	public int GetSelectedCartIndex(){
		for(int i=0; i<cartPrefabs.Length; i++){
			if(cartPrefabs[i] == SelectedCart)
				return i;
		}
		
		return -1;
	}
	
	public CartBase GetCart(string cartName, Transform parent, Vector3 localPosition, Vector3 localEulerAngles){
		foreach(CartBase cart in availableCarts){
			if(cart.name == cartName){
				cart.Activate(parent, localPosition, localEulerAngles);
				return cart;
			}
		}
		
		Debug.Log("Could not find cart: " + cartName);
		return null;
	}
	
	public CartBase GetCart(int index, Transform parent, Vector3 localPosition, Vector3 localEulerAngles){
		// -1 asks for a random slot whether or not that cart is already active.
		if(index == -1)
			index = UnityEngine.Random.Range(0, availableCarts.Length);
		
		if(availableCarts.Length >= index+1 && availableCarts[index] != null){
			availableCarts[index].Activate(parent, localPosition, localEulerAngles);
			return availableCarts[index];
		}
		
		Debug.Log("Could not find cart at index: " + index);
		return null;
	}
	
	public CartBase GetSelectedCart(Transform parent, Vector3 localPosition, Vector3 localEulerAngles){
		return GetCart(dwarfSelector.GetSelectedIndex(), parent, localPosition, localEulerAngles);
	}
	
	public CartBase[] AvailableCarts {
		get {
			return availableCarts;
		}
	}
	
	// Gets a random cart
	public CartBase GetCart(Transform parent, Vector3 localPosition, Vector3 localEulerAngles){

		int retry = 0;
		
		// Checks first that some cart is free, so the random retry loop below can end.
		bool allUsed = true;
		for(int i=0; i<availableCarts.Length; i++){
			if(!availableCarts[i].IsActive()){
				allUsed = false;
				break;
			}
		}
		
		if(allUsed)
			return null;
		
		// Or we just don't accept any new carts
		if(!PlayerController.Instance.CanAcceptNewCart){
			return null;
		}
		
		int random = UnityEngine.Random.Range(0, availableCarts.Length);
		while(availableCarts[random].IsActive()){ 
			random = UnityEngine.Random.Range(0, availableCarts.Length);
			retry++;
			// Gives up after 1000 random draws rather than risk stalling the frame.
			if(retry >= Constants.RETRIES){
				Debug.LogWarning("Get Cart failed after maximum retries! " + parent.name);
				return null;
			}
		}
		
		availableCarts[random].Activate(parent, localPosition, localEulerAngles);
		return availableCarts[random];
	}
	
	// Lets a cart back into the pool (using pooling, that is)
	public void ReleaseCart(CartBase cart){
		cart.Deactivate();
	}
	
	// We do this so that we keep a reference to the cart that the dude
	// has chosen in order to render him from the shop
	public void SetFinalCart(CartBase cart){
		for(int i=0; i<cartPrefabs.Length; i++){
			// Matches by name; when nothing matches, finalCartIndex keeps its old value.
			if(cartPrefabs[i].name == cart.name){
				finalCartIndex = i;
				break;
			}
		}
		
		dwarfSelector.SelectItem(finalCartIndex);
	}
	
	public CartBase SelectedCart{
		get {
			return cartPrefabs[dwarfSelector.GetSelectedIndex()];
		}
	}
	
	public Transform FinalCart{
		get{
			return dwarfSelector.Items[finalCartIndex];
		}
	}
	
	public Transform GetSelectedCart(){
		return dwarfSelector.GetSelectedItem();
	}
	
	public bool IsCartUnlocked(string cartName){
		foreach(CartBase prefab in cartPrefabs){
			if(prefab.name == cartName){
				return IsCartUnlocked(prefab);
			}
		}
		
		return false;
	}
	
	public bool IsCartUnlocked(CartBase prefab){
		for(int i=0; i<cartPrefabs.Length; i++){
			CartBase cart = cartPrefabs[i];
			if(cart == prefab){
				// A prefab counts as unlocked by its position: the first dwarfsUnlocked entries
				// are unlocked.
				return i < dwarfsUnlocked;
			}
		}
		
		return false;
	}
	
	public void UnlockAllDwarfs(){
		dwarfsUnlocked = 7;
		NewDwarf = true;
		
		MakeCarts();
		CancelNotifications();
		SaveManager.instance.SaveDwarfsUnlocked();
	}
	/// <summary>
	/// Looks for new dwarfs and activates them
	/// in case we got them
	/// </summary>
	public void LookForNewDwarfs(){
		// UnlockAllDwarfs already calls MakeCarts; the second call finds every slot filled and
		// reuses them all.
		UnlockAllDwarfs();
		
		MakeCarts();
	}
	
	
	public bool AllReleaseDatesPassed(){
		return true;
	}
	
	/// <summary>
	/// Date.
	/// Use this class to serialize dates from the editor
	/// By default we set it at the first date known
	/// </summary>
	[Serializable]
	public class Date {
		public int year = 2014;
		public int month = 6;
		public int day = 5;
		
		public DateTime date{
			get{
				return new DateTime(year, month, day);
			}
		}
	}
}
