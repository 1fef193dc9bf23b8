/*
 * Shows a comment thread in a flyout and lets the user post a new comment to it. The CommentModel
 * set as DataContext supplies the post id, the loading flag and the RichComments list the view
 * binds to. After a successful post, the send handler inserts a locally built copy of the comment
 * at the top of that list rather than reloading it. The constructor's focus flag is read only when
 * the flyout loads, to pick which control gets keyboard focus.
 */
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Helpers;
using Calsania.WinRT.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace Calsania.WinRT.UserControls
{
    public partial class CommentFlyout : FlyoutWindow
    {
        private List<Entity> commentEntities = new List<Entity>();
        private bool focus;

        public CommentFlyout(CommentModel viewModel, bool focusTextBox = false)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
            this.focus = focusTextBox;
        }

        public void Open()
        {
            this.Show();
        }

        private async void sendButton_Click(object sender, RoutedEventArgs e)
        {
            var textbox = (this.GetVisualDescendents<TextBox>(true)
                .First());
            var button = (this.GetVisualDescendents<Button>(false)
                .First());
            var text = textbox.Text;
            // Blank or whitespace-only text returns before any control is disabled, so nothing is
            // sent and the loading flag is left alone.
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            try
            {
                // Both controls stay disabled until the finally block, so a second click cannot
                // post the same text again while the request is pending.
                button.IsEnabled = textbox.IsEnabled = false;
                (this.DataContext as CommentModel).IsLoading = true;
                var comment = new PostComment()
                {
                    comment = text,
                    entities = this.commentEntities
                };
                long postId = (this.DataContext as CommentModel).postId;
                long commentId = await App.vineClient.PostComment(postId, comment);
                // The record is built from the id the server returned and the current user rather
                // than fetched back, with the time taken from the local UTC clock.
                var record = new CommentRecord()
                {
                    commentId = commentId,
                    comment = text,
                    entities = new List<Entity>(),
                    jsonAvatarUrl = App.vineClient.CurrentVineUser.avatarUrl,
                    created = DateTime.UtcNow,
                    userId = App.vineClient.CurrentVineUser.userId,
                    username = App.vineClient.CurrentVineUser.username
                };
                // Inserting at index 0 puts the new comment first, and scrolling brings it into
                // view.
                var richComment = (RichComment)record;
                (this.DataContext as CommentModel).RichComments.Insert(0, richComment);
                var list = this.GetVisualDescendents<ListView>(true).First();
                list.ScrollIntoView(richComment);
                // The text is cleared only after a successful post; on failure it stays in the box
                // so the user can send it again.
                textbox.Text = "";
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "Failed to post comment");
            }
            finally
            {
                (this.DataContext as CommentModel).IsLoading = false;
                textbox.IsEnabled = button.IsEnabled = true;
            }
        }

        private void CommentFlyout_Loaded(object sender, RoutedEventArgs e)
        {
            // The text box gets focus only when the caller asked for it; otherwise the first
            // button does.
            if (this.focus)
            {
                TextBox textbox = (this.GetVisualDescendents<TextBox>(true)
                .First());
                textbox.Focus(FocusState.Programmatic);
            }
            else
            {
                Button button = (this.GetVisualDescendents<Button>(true)
                    .First());
                button.Focus(FocusState.Programmatic);
            }
        }

        private async void commentList_Refresh(object sender, EventArgs e)
        {
            (sender as PullToRefreshListView).SetIsLoading(true);
            // The list's own loading indicator is switched on and off around the model reload.
            await (this.DataContext as CommentModel).LoadVM();
            (sender as PullToRefreshListView).SetIsLoading(false);
        }
    }
}
