/*
 * Switches the popup between tabs, where tabs, activeButtons and inactiveButtons are parallel
 * arrays indexed by tab.
 */
using UnityEngine;
using TMPro;

public class TodoListPopup : MonoBehaviour
{

	public TodoListTask taskObject;
	public CanvasGroup cg;

	public static int startPage = 0;
	
	public GameObject[] tabs;
	
	public GameObject[] activeButtons;

	public GameObject[] inactiveButtons;

	public void Start()
	{
		// startPage is static, so whatever opens the popup sets it beforehand to choose the first
		// tab shown.
		ChangeTab( startPage );
	}

	public void ChangeTab( int tab )
	{
		// Requesting the tab that is already shown does nothing.
		if (tabs[ tab ].activeInHierarchy)
		{
			return;
		}

		// Example: with three tabs, ChangeTab(1) hides every tab and resets every button, then
		// shows tab 1 with its active button.
		for ( int i = 0; i < tabs.Length; i++ )
		{
			tabs[ i ].SetActive( false );

			activeButtons[ i ].SetActive( false );

			inactiveButtons[ i ].SetActive( true );
		}

		tabs[ tab ].SetActive( true );

		activeButtons[ tab ].SetActive( true );

		inactiveButtons[ tab ].SetActive( false );
	}}
