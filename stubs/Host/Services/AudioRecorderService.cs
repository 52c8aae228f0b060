// Stands in for the Android head's IAudioRecorderService (the phone's microphone): a recording
// lasts from StartRecording to StopRecording and is silence, written as a real WAV file (8 kHz,
// 8-bit mono) to the data folder's Audio folder; its stream is read after StopRecording.
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Common.Models;

namespace Host.Services
{
    public class AudioRecorderService : IAudioRecorderService
    {
        private const int SampleRate = 8000;

        private DateTime _started;
        private string _path;

        public bool IsRecording { get; private set; }

        public Task StartRecording()
        {
            _path = null;
            _started = DateTime.Now;
            IsRecording = true;
            Console.WriteLine("host: microphone on");
            return Task.CompletedTask;
        }

        public async Task StopRecording()
        {
            if (!IsRecording)
                return;

            IsRecording = false;
            var samples = (int) Math.Min((DateTime.Now - _started).TotalSeconds * SampleRate, 180 * SampleRate);
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Audio");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, $"{DateTime.Now:yyyyMMdd_HHmmss_fff}.wav");
            await File.WriteAllBytesAsync(path, _Wav(samples));
            _path = path;
            Console.WriteLine($"host: microphone off, {samples / (double) SampleRate:0.0} s recorded");
        }

        public Stream GetAudioFileStream()
        {
            return _path == null ? null : new MemoryStream(File.ReadAllBytes(_path));
        }

        /// <summary>
        /// A PCM WAV file of "samples" silent 8-bit samples (128 is silence at 8 bits).
        /// </summary>
        private static byte[] _Wav(int samples)
        {
            using var stream = new MemoryStream();
            using var writer = new BinaryWriter(stream, Encoding.ASCII);
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(36 + samples);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            writer.Write((short) 1);
            writer.Write((short) 1);
            writer.Write(SampleRate);
            writer.Write(SampleRate);
            writer.Write((short) 1);
            writer.Write((short) 8);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(samples);
            var silence = new byte[samples];
            Array.Fill(silence, (byte) 128);
            writer.Write(silence);
            writer.Flush();
            return stream.ToArray();
        }
    }
}
