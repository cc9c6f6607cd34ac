/*
 * Declares what a character controller exposes: enabling, animation, pausing, restarting and an
 * integer priority.
 */
using UnityEngine;



public interface ICharController 
{

	void SetEnableCtrl(bool enable);
	void SetAnimCtrl(bool enable);
	void PauseCtrl(bool enable);
	void RestartCtrl();

	int GetPriority();
	void SetPriority(int priority);


}
