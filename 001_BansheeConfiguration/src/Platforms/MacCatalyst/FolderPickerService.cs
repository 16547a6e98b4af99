/*
 * Lets the user pick one folder on Mac Catalyst and returns its path through a task.
 * PickFolderAsync builds a folder-only document picker and, on the main queue, presents it from
 * the topmost controller of the key window. The nested delegate completes the task with the path,
 * or with null on cancel or denied access, and keeps security-scoped access open for the latest
 * folder.
 */
using BansheeConfiguration.Contracts;
using CoreFoundation;
using Foundation;
using UIKit;
using UniformTypeIdentifiers;

namespace BansheeConfiguration.Platforms.MacCatalyst
{
    public class FolderPickerService : IFolderPickerService
    {
        private TaskCompletionSource<string> _tcs;

        public Task<string> PickFolderAsync()
        {
            // Completed by the delegate, or with null when no window is found to present the
            // picker.
            _tcs = new TaskCompletionSource<string>();

            // 1) Folder UTType identifier
            var folderUtiId = UTTypes.Folder.Identifier;

            // 2) Document picker in OPEN mode (UIDocumentPickerMode.Open == 1)
            var picker = new UIDocumentPickerViewController(new[] { folderUtiId }, UIDocumentPickerMode.Open)
            {
                AllowsMultipleSelection = false,
                ShouldShowFileExtensions = true,
                Delegate = new FolderPickerDelegate(_tcs)
            };

            // 3) Present AFTER the native event completes (avoid Mac Catalyst warning)
            DispatchQueue.MainQueue.DispatchAsync(() =>
            {
                // Uses the first connected window scene; with none, keyWindow and top end up null
                // and the task completes with null.
                var windowScene = UIApplication.SharedApplication?
                    .ConnectedScenes
                    .OfType<UIWindowScene>()
                    .FirstOrDefault();

                var keyWindow = windowScene?.Windows.FirstOrDefault(w => w.IsKeyWindow);
                var root = keyWindow?.RootViewController;

                var top = root;
                // Climbs to the controller currently on screen, so the picker is presented over
                // any sheet or modal already shown.
                while (top?.PresentedViewController is not null)
                    top = top.PresentedViewController;

                if (top is null)
                    _tcs.TrySetResult(null);
                else
                    top.PresentViewController(picker, animated: true, completionHandler: null);
            });

            // The caller awaits this; it finishes only when a delegate callback or the null-window
            // branch sets a result.
            return _tcs.Task;
        }

        private class FolderPickerDelegate : UIDocumentPickerDelegate
        {
            private readonly TaskCompletionSource<string> _tcs;

            /// <summary>
            /// The picked folder stays accessible while the app reads and writes in it, until
            /// another folder is picked.
            /// </summary>
            private static NSUrl _accessedUrl;

            public FolderPickerDelegate(TaskCompletionSource<string> tcs) => _tcs = tcs;

            public override void WasCancelled(UIDocumentPickerViewController controller)
                => _tcs.TrySetResult(null);

            // Legacy single-document callback
            public override void DidPickDocument(UIDocumentPickerViewController controller, NSUrl url)
            {
                // Returns the path only once access starts; otherwise the caller gets null.
                if (url != null && url.StartAccessingSecurityScopedResource())
                {
                    _tcs.TrySetResult(url.Path);
                    // The previous folder's access is released only after the new one is granted,
                    // so a failed pick leaves the old access in place.
                    _accessedUrl?.StopAccessingSecurityScopedResource();
                    _accessedUrl = url;
                }
                else _tcs.TrySetResult(null);
            }

            // Modern callback (iOS 11+)
            public override void DidPickDocument(UIDocumentPickerViewController controller, NSUrl[] urls)
            {
                // Only the first URL counts; a null or empty array completes the task with null.
                var url = urls?.FirstOrDefault();
                if (url != null && url.StartAccessingSecurityScopedResource())
                {
                    _tcs.TrySetResult(url.Path);
                    _accessedUrl?.StopAccessingSecurityScopedResource();
                    _accessedUrl = url;
                }
                else _tcs.TrySetResult(null);
            }
        }
    }
}
