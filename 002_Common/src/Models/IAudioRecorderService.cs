/*
 * Records audio asynchronously between StartRecording and StopRecording, exposing IsRecording and
 * a Stream for the audio file.
 */
using System.Threading.Tasks;
using System.IO;

namespace Common.Models
{
    public interface IAudioRecorderService
    {
        bool IsRecording { get; }

        Task StartRecording();

        Task StopRecording();

        Stream GetAudioFileStream();
    }
}
