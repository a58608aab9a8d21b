/*
 * Holds an apiversion field and a list of images, each given by file, host, image name and tag; it
 * has no behavior of its own.
 */
namespace Kubeops.Lima.Lib.Models;

public class ImageListModel
{
    public string? apiversion { get; set; }

    public List<ImageModel>? image { get; set; }

    public class ImageModel
    {
        public string? file { get; set; }
        public string? host { get; set; }
        public string? image { get; set; }
        public string? tag { get; set; }
    }
}
