using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Text.Json;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace WhisperUI
{
    public sealed partial class ResumeSessionDialog : ContentDialog
    {
        public string SelectedSessionId { get; private set; }
        public ObservableCollection<SessionPreviewItem> Sessions { get; } = new ObservableCollection<SessionPreviewItem>();

        public ResumeSessionDialog()
        {
            this.InitializeComponent();
            SessionListView.ItemsSource = Sessions;
            LoadSessions();
        }

        private void LoadSessions()
        {
            try
            {
                var ptr = IxrevikInterop.sx_session_list();
                if (ptr == IntPtr.Zero)
                {
                    ShowEmpty();
                    return;
                }
                string json = Marshal.PtrToStringUTF8(ptr);
                IxrevikInterop.sx_free(ptr);

                if (string.IsNullOrEmpty(json) || json == "[]")
                {
                    ShowEmpty();
                    return;
                }

                var items = JsonSerializer.Deserialize<List<SessionJsonItem>>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                if (items == null || items.Count == 0)
                {
                    ShowEmpty();
                    return;
                }

                foreach (var item in items)
                {
                    var dt = DateTimeOffset.FromUnixTimeSeconds(item.Timestamp).LocalDateTime;
                    string timeAgo = FormatTimeAgo(dt);
                    string displayName = FormatSessionName(item.Id);
                    Sessions.Add(new SessionPreviewItem
                    {
                        Id = item.Id,
                        DisplayName = displayName,
                        FirstMessage = string.IsNullOrEmpty(item.FirstMsg) ? "(empty session)" : item.FirstMsg,
                        TimestampText = timeAgo,
                        MessageCountText = $"{item.MessageCount} msgs",
                        Model = item.Model ?? "",
                        Timestamp = item.Timestamp
                    });
                }

                if (Sessions.Count == 0)
                    ShowEmpty();
            }
            catch (Exception ex)
            {
                SxDebugLog.Log("RESUME", "Failed to load sessions: " + ex.Message);
                ShowEmpty();
            }
        }

        private static string FormatSessionName(string id)
        {
            // Pattern: YYYY_MM_DD_display_name → "Display Name  (YYYY-MM-DD)"
            if (id.Length > 11 && id[4] == '_' && id[7] == '_' && id[10] == '_')
            {
                string datePart = id.Substring(0, 10).Replace('_', '-');
                string rest = id.Substring(11).Replace('_', ' ');
                if (!string.IsNullOrEmpty(rest))
                {
                    string[] words = rest.Split(' ');
                    for (int i = 0; i < words.Length; i++)
                        if (words[i].Length > 0)
                            words[i] = char.ToUpper(words[i][0]) + words[i].Substring(1);
                    return string.Join(" ", words) + "  (" + datePart + ")";
                }
            }
            return id.Replace('_', ' ');
        }

        private static string FormatTimeAgo(DateTime dt)
        {
            var diff = DateTime.Now - dt;
            if (diff.TotalMinutes < 60) return $"{(int)diff.TotalMinutes}m ago";
            if (diff.TotalHours < 24) return $"{(int)diff.TotalHours}h ago";
            if (diff.TotalDays < 7) return $"{(int)diff.TotalDays}d ago";
            return dt.ToString("yyyy-MM-dd HH:mm");
        }

        private void ShowEmpty()
        {
            EmptyMessage.Visibility = Visibility.Visible;
            ResumeButton.IsEnabled = false;
        }

        private void SessionItem_Click(object sender, ItemClickEventArgs e)
        {
            if (e.ClickedItem is SessionPreviewItem item)
            {
                SessionListView.SelectedItem = item;
                SelectedSessionId = item.Id;
                ResumeButton.IsEnabled = true;
            }
        }

        private void ResumeButton_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(SelectedSessionId))
            {
                this.Hide();
            }
        }

        private class SessionJsonItem
        {
            public string Id { get; set; }
            public string FirstMsg { get; set; }
            public long Timestamp { get; set; }
            public int MessageCount { get; set; }
            public string Model { get; set; }
            public string Provider { get; set; }
        }
    }
}
