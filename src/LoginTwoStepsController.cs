/*
 * Runs a two-step guest-or-login dialog with native popups and reports the outcome through one
 * stored callback and the static CanCloseWindow flag. Step one either goes on to the guest
 * confirmation in SecondStepGuest or starts a social login. A successful login waits for the next
 * scores update before finishing, and a failed one finishes at once. CanCloseWindow ends true on
 * the step-two branch tracked as "yes" or after a login followed by a scores update, and false on
 * the branch tracked as "cancel" or after a failed login.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class LoginTwoStepsController
{
    public static bool CanCloseWindow;

    static Action completeAction = null;

    public static void ShowLogin(Action onComplete)
    {
        // Reset first, so a caller that reads the flag before any popup is answered sees false.
        CanCloseWindow = false;

        // Stored statically because the static login and scores handlers have no access to the
        // onComplete argument.
        completeAction = onComplete;

        string firstNotificationBody = SettingsData.GetDefault(
            "guest_login_step1_txt",
            "Starting the app as a guest. If you're already a Viber user, press 'Viber Connect'"
        );

        string okText = "Viber Connect";
        string koText = "Guest";

        NativeNotification.ShowWithResult("GUEST LOGIN", firstNotificationBody, okText, koText, (ok) =>
        {
            if (ok)
            {
                var paramz = new Dictionary<string, string>
                    {
                        { "selection", "guest" }
                    };

                Singleton<AnalyticsManager>.Instance.Track("guest_login_step1", paramz);
                SecondStepGuest(onComplete);
            }
            else
            {
                var paramz = new Dictionary<string, string>
                    {
                        { "selection", "login" }
                    };

                Singleton<AnalyticsManager>.Instance.Track("guest_login_step1", paramz);

                // Subscribed only for this login attempt; the handler unsubscribes itself on the
                // first result it gets.
                SocialManager.OnFacebookLogin += LoginTwoStepsController.HandleOnFacebookLogin;

                UIUtils.ShowLoading();
                Singleton<SocialManager>.Instance.Login("guest_login_step1");
            }
        });
    }

    public static void SecondStepGuest(Action onComplete)
    {
        string secondNotificationBody = SettingsData.GetDefault(
            "guest_login_step2_txt",
            "You can carry over game data by connecting with Viber. If you continue as guest your game data may be lost. Are you sure you want to continue?"
        );

        string okText = "Cancel";
        string koText = "Yes";

        NativeNotification.ShowWithResult("GUEST LOGIN", secondNotificationBody, okText, koText, (ok) =>
        {
            if (ok)
            {
                var paramz = new Dictionary<string, string>
                {
                    { "selection", "yes" }
                };

                Singleton<AnalyticsManager>.Instance.Track("guest_login_step2", paramz);

                CanCloseWindow = true;

                if (completeAction != null)
                {
                    completeAction();
                    // Cleared after the call, so each completion path runs the callback at most
                    // once per ShowLogin, and a second event finds null and does nothing.
                    completeAction = null;
                }
            }
            else
            {
                var paramz = new Dictionary<string, string>
                {
                    { "selection", "cancel" }
                };

                Singleton<AnalyticsManager>.Instance.Track("guest_login_step2", paramz);

                CanCloseWindow = false;

                if (completeAction != null)
                {
                    completeAction();
                    completeAction = null;
                }
            }
        });
    }

    static void HandleOnFacebookLogin(bool isSuccess)
    {
        // Unsubscribes before anything else, so a login event from elsewhere later does not
        // re-enter this flow.
        SocialManager.OnFacebookLogin -= LoginTwoStepsController.HandleOnFacebookLogin;

        if (isSuccess)
        {
            // Wait for scores and then close the window

            ScoresDataHelper.OnScoresUpdate += LoginTwoStepsController.HandleOnScoresUpdate;
        }
        else
        {
            UIUtils.HideLoading();

            // Call complete (we'll close there)
            if (completeAction != null)
            {
                completeAction();
                completeAction = null;
            }
        }
    }

    static void HandleOnScoresUpdate(bool isSuccess)
    {
        // Removes itself, so only the first scores update after the login completes the flow; the
        // window becomes closable whatever isSuccess reports.
        ScoresDataHelper.OnScoresUpdate -= LoginTwoStepsController.HandleOnScoresUpdate;

        CanCloseWindow = true;

        UIUtils.HideLoading();

        // Call complete (we'll close there)
        if (completeAction != null)
        {
            completeAction();
            completeAction = null;
        }
    }
}
