/*
 * Drives a figure that plays attack and hit effects and reacts to gameplay events. Initialize
 * takes the attack and hit Specials from SpecialData, hides them all, and subscribes handlers to
 * static events on Piano, Note and ScoreEmitter. Those subscriptions last until DisconnectEvents
 * removes them. ReleaseAttack and ReleaseHit show the current entry, play its animation, hide it
 * once the clip ends and move on to the next entry. Damage raises the level up to maxDamageLevel
 * and passes it to SetDamageLevel, which subclasses extend.
 */
using UnityEngine;

public class BaseFigure : MonoBehaviour {
	
	[System.NonSerialized]
	public SpecialData specialData = null;
	
	public int maxDamageLevel = 0;
	
	/// <summary>
	/// Filled by Initialize; the release methods need it to have run and need the arrays to be
	/// non-empty.
	/// </summary>
	protected Special[] Attacks = null;
	protected Special[] Hits = null;
	
	protected int currentDamage = 0;
	protected int currentAttack = 0;
	protected int currentHit = 0;
	
	public virtual void Initialize(SpecialData data) {
		
		specialData = data;
		
		Attacks = data.Attacks;
		Hits = data.Hits;
		
		for(int i = 0; i < Attacks.Length; ++i) {
			Attacks[i].gameObject.SetActive(false);
		}
		
		for(int i = 0; i < Hits.Length; ++i) {
			Hits[i].gameObject.SetActive(false);
		}
		
		ConnectEvents();
	}
	
    public virtual void ConnectEvents() {
		
		Piano.KeyPressedCorrectly += OnNoteCaught;
		Piano.KeyPressedIncorrectly += OnNoteMissed;
		
		Note.PerfectZoneReached += OnPerfectZoneReached;
		Note.ExcellentZoneReached += OnExcellentZoneReached;
		ScoreEmitter.BonusScore += OnBonusNoteEmitted;
		
	}
	
    public virtual void DisconnectEvents() {
		
		Piano.KeyPressedCorrectly -= OnNoteCaught;
		Piano.KeyPressedIncorrectly -= OnNoteMissed;
		
		Note.PerfectZoneReached -= OnPerfectZoneReached;
		Note.ExcellentZoneReached -= OnExcellentZoneReached;
		ScoreEmitter.BonusScore -= OnBonusNoteEmitted;
		
	}
	
	/// <summary>
	/// Damages the special figure.
	/// </summary>
	public virtual void Damage() {
		
		// Example: with maxDamageLevel 2, calls pass levels 1 and then 2, and any further calls do
		// nothing.
		if(currentDamage < maxDamageLevel) {
			++currentDamage;
			SetDamageLevel(currentDamage);
		}
		
	}
	
	public virtual void SetDamageLevel(int level) {
		
		if(DebuggerLog.NoteEmitter)
		{
			Debug.Log(string.Format( "DAMAGE \"{0}\", level {1}", name, level), this);
		}
		
	}
	
	public virtual float ReleaseAttack() {
		
		Attacks[currentAttack].gameObject.SetActive(true);
		var align = Attacks[currentAttack].gameObject.GetComponent<AspectAlign>();
		if(align != null)
		{
			// Without force, Align acts only on the first call for that entry.
			align.Align();
		}
		Attacks[currentAttack].animation.Play();
		
		// The index moves forward only when the hide runs, so a release before then plays the same
		// entry again. The returned length lets the caller wait for the effect.
		Invoke("HideCurrentAttack", Attacks[currentAttack].animation.clip.length);
		
		return Attacks[currentAttack].animation.clip.length;
		
	}
	
	private void HideCurrentAttack() {
		
		Attacks[currentAttack].gameObject.SetActive(false);
		
		// Steps through the entries in a cycle; with three attacks the order is 0, 1, 2, 0.
		if(currentAttack < Attacks.Length-1) {
			++currentAttack;
		} else {
			currentAttack = 0;
		}
		
	}
	
	private void HideCurrentHit() {
		
		Hits[currentHit].gameObject.SetActive(false);
		
		if(currentHit < Hits.Length-1) {
			++currentHit;
		} else {
			currentHit = 0;
		}
		
	}
	
	public virtual float ReleaseHit() {
		
		Hits[currentHit].gameObject.SetActive(true);
		var align = Hits[currentHit].gameObject.GetComponent<AspectAlign>();
		if(align != null)
		{
			align.Align();
		}
		Hits[currentHit].animation.Play();
		
		Invoke("HideCurrentHit", Hits[currentHit].animation.clip.length);

		return Hits[currentHit].animation.clip.length;
		
	}
	
	/// <summary>
	/// The base handlers only log; subclasses add the reactions.
	/// </summary>
	public virtual void OnNoteCaught() {
		if(DebuggerLog.NoteEmitter)
		{
			Debug.Log("OnNoteCaught: " + GetType().Name, this);
		}
	}

	public virtual void OnNoteMissed() {
		if(DebuggerLog.NoteEmitter)
		{
			Debug.Log("OnNoteMissed: " +  GetType().Name, this);
		}
	}

	public virtual void OnBonusNoteEmitted() {
		if(DebuggerLog.NoteEmitter)
		{
			Debug.Log("OnBonusNoteEmitted: " + GetType().Name, this);
		}
	}

	public virtual void OnPerfectZoneReached() {
		if(DebuggerLog.NoteEmitter)
		{
			Debug.Log("OnPerfectZoneReached: " + GetType().Name, this);
		}
	}

	public virtual void OnExcellentZoneReached() {
		if(DebuggerLog.NoteEmitter)
		{
			Debug.Log("OnExcellentZoneReached: " + GetType().Name, this);
		}
	}
}
