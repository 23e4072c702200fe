/*
 * Runs a two-button main menu: index 0 starts the MainGame scene and index 1 quits, and the chosen
 * button is drawn at 1.2 scale. Jump confirms the choice, and horizontal or vertical input moves
 * between the buttons.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuManager : MonoBehaviour
{
   public float lockTime = 0.05f;
   /// <summary>
   /// Starting below zero delays the first navigation until 1 second plus lockTime after the scene
   /// starts, which is 1.05 seconds with the default lockTime.
   /// </summary>
   private float m_timeSinceLastInput = -1f;
   public Transform startGameButton;
   public Transform exitButton;
   private int m_buttonChosen;

   private void SetButtonChosen(int button)
   {
       m_buttonChosen = button;
       switch(button)
       {
           case 0:
            startGameButton.transform.localScale = Vector3.one * 1.2f;
            exitButton.transform.localScale = Vector3.one;
            break;
           case 1:
            startGameButton.transform.localScale = Vector3.one;
            exitButton.transform.localScale = Vector3.one * 1.2f;
            break;
       }
   }

   private void ValidateButton()
   {
        switch(m_buttonChosen)
        {
            case 0:
            SceneManager.LoadScene("MainGame", LoadSceneMode.Single);
            break;
            case 1:
            Application.Quit();
            break;
        }
   }

   private void Start() 
   {
       SetButtonChosen(0);
   }

   private void NextButton()
   {
       switch(m_buttonChosen)
       {
           case 0:
           SetButtonChosen(1);
           break;
            case 1:
            SetButtonChosen(0);
           break;
       }
   }

   /// <summary>
   /// With only two buttons, stepping back toggles the choice just as NextButton does.
   /// </summary>
   private void PreviousButton()
   {
        switch(m_buttonChosen)
        {
            case 0:
            SetButtonChosen(1);
            break;
             case 1:
             SetButtonChosen(0);
            break;
        }
   }



   private void Update() 
   {
        m_timeSinceLastInput += Time.deltaTime;

        // Confirming is not held back by lockTime.
        if(Input.GetButtonDown("Jump"))
        {
            ValidateButton();
        }

        if(m_timeSinceLastInput > lockTime)
        {
            if(Input.GetAxis("Horizontal") > 0 || Input.GetAxis("Vertical") > 0)
            {
                NextButton();
                // Resetting the timer makes held input repeat once every lockTime and keeps the
                // negative check below from also firing in this frame.
                m_timeSinceLastInput = 0f;
            }
        }

        if(m_timeSinceLastInput > lockTime)
        {
            if(Input.GetAxis("Horizontal") < 0 || Input.GetAxis("Vertical") < 0f)
            {
                PreviousButton();
                m_timeSinceLastInput = 0f;
            }
        }
   }
}
