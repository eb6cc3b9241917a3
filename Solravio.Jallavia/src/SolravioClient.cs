/*
 * Wraps the camera's HTTP API as blocking calls. Each method sends GET or POST requests on the
 * injected HttpClient and waits synchronously. It then either deserializes the body with
 * snake_case options or throws SolravioClientException on a non-success status. The relative
 * endpoints need the caller to have set BaseAddress. Config and band reads are fetched fresh on
 * every call. SensorCropHeight defines the full band range "[[0,H]]" and the ROI row count, and
 * SensorCropWidth sets the default crop. VerifyCamera stands apart as a static probe with its own
 * client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using Jallavia.Breeze.Api.ErrorHandling;
using Solravio.Jallavia.Json;
using Solravio.Jallavia.Models;

namespace Solravio.Jallavia
{
    public class SolravioClient
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private HttpClient _httpClient;
        /// <summary>
        /// Shared by every request. System.Text.Json locks options after their first use, so
        /// GetSettings and SetPixelFormat copy them instead of changing them.
        /// </summary>
        private readonly JsonSerializerOptions _jsonOptions;

        public SolravioClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
            
            _jsonOptions = new JsonSerializerOptions
            {
                PropertyNamingPolicy = new JsonSnakeCaseNamingPolicy(),
                PropertyNameCaseInsensitive = true,
                Converters = { new FloatConverter()}
            };
        }
        
        /// <summary>
        /// Reads wavelengths for every band and then puts the original band selection back. The
        /// steps are: GET config and bands, then SetIncludeAllBands (which reads both again and
        /// posts the full range if needed), then GET wavelengths. If the original text differed, it
        /// is posted back. If GetWavelengths throws, the restore is skipped and the full range
        /// stays set.
        /// </summary>
        public List<float> GetAllWavelengths()
        {
            // With SensorCropHeight 480 this is "[[0,480]]". The comparison is on exact text, so
            // the same range written with spaces counts as changed and is simply posted back.
            string excpectedBands = $"[[0,{GetConfig().Spectrograph.SensorCropHeight}]]"; //Verifying bands are set to max
            var orgBands = GetBands();


            var bandHasChanged = orgBands != excpectedBands;
            SetIncludeAllBands();
            
            var wavelengths = GetWavelengths();
            if (bandHasChanged)
            {
                SetBands(orgBands); //Set bands back to original value
            }

            return wavelengths;
        }
        
        /// <summary>
        /// Turns the band selection into one flag per sensor row, 0..SensorCropHeight-1. Text
        /// starting with "[[" is read as ranges; only the first pair counts, inclusive at both
        /// ends, so height 5 with [[1,3]] gives [false,true,true,true,false]. Other text is read as
        /// a flat index list, so height 4 with [0,2] gives [true,false,true,false].
        /// </summary>
        public bool[] GetSpectralRoiInUse()
        {
            var orgBands = GetBands();
            if (orgBands.StartsWith("[["))
            {
                var bands = JsonSerializer.Deserialize<List<List<int>>>(orgBands, _jsonOptions);
                // For the full range [[0,H]], bandMax H lies past the last row H-1, so every row
                // is true.
                var bandMin = bands[0][0];
                var bandMax = bands[0][1];
                return Enumerable.Range(0, GetConfig().Spectrograph.SensorCropHeight)
                    .Select(i => i >= bandMin && i <= bandMax).ToArray();
            }

            var selectedBands = JsonSerializer.Deserialize<List<int>>(orgBands, _jsonOptions);
          
            return Enumerable.Range(0, GetConfig().Spectrograph.SensorCropHeight)
                .Select(i => selectedBands.Contains(i)).ToArray();
        }
        
        public int GetBinningHorizontal()
        {
            return GetBinning("horizontal");
        }

        public int GetBinningVertical()
        {
            return GetBinning("vertical");
        }
        
        /// <summary>
        /// The endpoint answers with a bare JSON integer such as 2.
        /// </summary>
        private int GetBinning(string direction)
        {
            var endpoint = $"/api/controls/binning/{direction}";
            var response = _httpClient.GetAsync(endpoint).ConfigureAwait(false).GetAwaiter().GetResult();

            if (!response.IsSuccessStatusCode)
            {
                throw new SolravioClientException(response);
            }

            return JsonSerializer.Deserialize<int>(response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult(),_jsonOptions);
            
        }

        public void SetBinningHorizontal(int value)
        {
            SetBinning("horizontal", value);
        }
        
        public void SetBinningVertical(int value)
        {
            SetBinning("vertical", value);
        }


        /// <summary>
        /// Sends the number as bare text; value 2 posts the body 2.
        /// </summary>
        private void SetBinning(string direction, int value)
        {
            var endpoint = $"/api/controls/binning/{direction}";
            
            var json = new StringContent(value.ToString(), Encoding.UTF8, "application/json");
            var response = _httpClient.PostAsync(endpoint, json).ConfigureAwait(false).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
            {
                throw new SolravioClientException(response);
            }
        }


        /// <summary>
        /// Takes "start;end", so "10;200" posts {"start":10,"end":200}. Null or empty posts 0 to
        /// SensorCropWidth. Text with no semicolon throws IndexOutOfRangeException, and a
        /// non-integer part throws FormatException, both before any request. Parts after the second
        /// are ignored.
        /// </summary>
        public void SetHorizontalCrop(string semiColonSeperatedMinMax)
        {
            int start;
            int end;
            if (semiColonSeperatedMinMax == null || semiColonSeperatedMinMax == "")
            {
                start = 0;
                end = GetConfig().Spectrograph.SensorCropWidth;    
                Logger.Debug($"Setting crop to max values: Start={start}, End={end}");                
            }
            else
            {
                var arr = semiColonSeperatedMinMax.Split(";");
                start = int.Parse(arr[0]);
                end = int.Parse(arr[1]);
            }
            var json = new StringContent(
                JsonSerializer.Serialize(new HorizontalCrop{Start = start, End = end}, _jsonOptions), 
                Encoding.UTF8,
                "application/json");
            var response = _httpClient.PostAsync("/api/oculus/horizontal_crop", json).ConfigureAwait(false).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
            {
                throw new SolravioClientException(response);
            }
        }
        
        /// <summary>
        /// Posts the full range only when the current text differs, which avoids a redundant write.
        /// </summary>
        public void SetIncludeAllBands()
        {
            string excpectedBands = $"[[0,{GetConfig().Spectrograph.SensorCropHeight}]]"; //Verifying bands are set to max 
            if (GetBands() != excpectedBands)
            {
                SetBands(excpectedBands);
            }
        }
        
        /// <summary>
        /// Posts the text verbatim, so it must already be band JSON such as "[[0,480]]" or a flat
        /// index list.
        /// </summary>
        public void SetBands(string json)
        {
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = _httpClient.PostAsync("/api/oculus/bands", content).ConfigureAwait(false).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
            {
                throw new SolravioClientException(response);
            }
        }
        
        /// <summary>
        /// Returns the raw body, because callers compare it as text and detect its shape
        /// themselves.
        /// </summary>
        private string GetBands()
        {
            var response = _httpClient.GetAsync("/api/oculus/bands").ConfigureAwait(false).GetAwaiter().GetResult();

            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            }
            else
            {
                throw new SolravioClientException(response);
            }
        }
        
        public ConfigResponse GetConfig()
        {
            var response = _httpClient.GetAsync("/api/oculus/config").ConfigureAwait(false).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
            {
                throw new SolravioClientException(response);
            }
            return JsonSerializer.Deserialize<ConfigResponse>(response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult(), _jsonOptions);
        }
        
        /// <summary>
        /// Adds IntArrayConverter on a copy of the shared options, so Exposure reads from one
        /// number (5 becomes [5]) or from an array.
        /// </summary>
        public OculusSettings GetSettings()
        {
            var response = _httpClient.GetAsync("/api/oculus/settings").ConfigureAwait(false).GetAwaiter().GetResult();

            if (!response.IsSuccessStatusCode)
            {
                throw new SolravioClientException(response);
            }

            return JsonSerializer.Deserialize<OculusSettings>(response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult(),
                new JsonSerializerOptions(_jsonOptions) { Converters = { new IntArrayConverter(), new FloatConverter() } });
        }
        
        /// <summary>
        /// If the body lacks a format object, reading Range throws NullReferenceException.
        /// </summary>
        public RangeDto GetRange(string control)
        {
            var endpoint = $"/api/controls/info/{control}";
            var response = _httpClient.GetAsync(endpoint).ConfigureAwait(false).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
            {
                throw new SolravioClientException(response);
            }
            var controlInfo = JsonSerializer.Deserialize<ControlsDto>(response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult(), _jsonOptions);
            return controlInfo.Format.Range;
        }

        /// <summary>
        /// The body is like {"value":30.0}; FloatConverter also accepts {"value":"30.0"}.
        /// </summary>
        public float GetFramerate()
        {
            var response = _httpClient.GetAsync("/api/v4l2/framerate").ConfigureAwait(false).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
            {
                throw new SolravioClientException(response);
            }

            return JsonSerializer.Deserialize<SimpleFloatValue>(response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult(), _jsonOptions).Value;

        }
        
        public void SetFramerate(float framerate)
        {
            var json = new StringContent(
                JsonSerializer.Serialize(new SimpleFloatValue(){Value = framerate}, _jsonOptions),
                Encoding.UTF8,
                "application/json");
            var response = _httpClient.PostAsync("/api/v4l2/framerate", json).ConfigureAwait(false).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
            {
                throw new SolravioClientException(response);
            }
        }
        
        /// <summary>
        /// Lists wavelengths under the current band selection, which is why GetAllWavelengths
        /// widens the selection first.
        /// </summary>
        public List<float> GetWavelengths()
        {
            var response = _httpClient.GetAsync("/api/oculus/wavelengths").ConfigureAwait(false).GetAwaiter().GetResult();

            if (!response.IsSuccessStatusCode)
            {
                throw new SolravioClientException(response);
            }

            return JsonSerializer.Deserialize<List<float>>(response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult(), _jsonOptions);
        }

        public Resolution GetResolution()
        {
            var response = _httpClient.GetAsync("/api/v4l2/resolution").ConfigureAwait(false).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
            {
                throw new SolravioClientException(response);
            }

            return JsonSerializer.Deserialize<Resolution>(response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult(), _jsonOptions);
        }
        
        public void SetResolution(Resolution resolution)
        {
            var json = new StringContent(
                JsonSerializer.Serialize(resolution, _jsonOptions),
                Encoding.UTF8,
                "application/json");
            var response = _httpClient.PostAsync("/api/v4l2/resolution", json).ConfigureAwait(false).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
            {
                throw new SolravioClientException(response);
            }
        }
        
        /// <summary>
        /// Posts the exposure as a bare integer. On failure it reads the body itself to detect the
        /// device-busy error and throws a message telling the caller to stop capture first. Other
        /// failures fall back to the response exception, which reads the body again; this works
        /// because responses are buffered by default.
        /// </summary>
        public void SetExposure(int exposure)
        {
            var json = new StringContent(exposure.ToString(), Encoding.UTF8, "application/json");
            var response = _httpClient.PostAsync("/api/oculus/exposure", json).ConfigureAwait(false).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
            {
                var responseBody = response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                ErrorBody? errBody = null;
                try
                {
                    errBody = JsonSerializer.Deserialize<ErrorBody>(responseBody, _jsonOptions);
                }
                catch (JsonException)
                {
                    // A body that is not JSON of this shape falls through to the generic error.
                }
                // This is an exact string match, so any other wording takes the generic branch.
                if (errBody?.Message?.Message == "Could not set desired selection : (16) Device or resource busy")
                {
                    throw new SolravioClientException("Must stop camera capture before setting integration time - steam will disconnect. Try settings new integration time again");
                }
                else
                {
                    throw new SolravioClientException(response);
                }
            }
        }

        /// <summary>
        /// Fills DataSize from the bit count that starts each Description. For example, "16-bit
        /// ..." splits to "16", which maps to short; 8 maps to byte, and 24 and 32 both map to int.
        /// Any other prefix throws and fails the whole list.
        /// </summary>
        public List<PixelFormatListDto> GetPixelFormat()
        {
            var response = _httpClient.GetAsync("/api/v4l2/pixel_format/list").ConfigureAwait(false).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
            {
                throw new SolravioClientException(response);
            }

            var formatList = JsonSerializer.Deserialize<List<PixelFormatListDto>>(
                response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult(), _jsonOptions);
            if (formatList == null)
            {
                throw new SolravioClientException("Available pixel formats is null");
            }

            formatList.ForEach(p =>
            {
                var bitCount = p.Description.Split("-bit")[0];
                p.DataSize = bitCount switch
                {
                    "8" => "byte",
                    "16" => "short",
                    "24" => "int",
                    "32" => "int",
                    _ => throw new SolravioClientException($"Argument out of range: {bitCount}")
                };
            });
            return formatList;
        }

        /// <summary>
        /// Sends only the format name. The fresh DTO leaves the other fields null, and
        /// WhenWritingNull drops them, giving a body like {"pixelformat":"Y16"}.
        /// </summary>
        public void SetPixelFormat(PixelFormatListDto pixelFormat)
        {
            var opt = new JsonSerializerOptions(_jsonOptions);
            opt.DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull;
            var json = new StringContent(
                JsonSerializer.Serialize(new PixelFormatListDto{Pixelformat = pixelFormat.Pixelformat}, opt),
                Encoding.UTF8,
                "application/json");
            var response = _httpClient.PostAsync("/api/v4l2/pixel_format", json).ConfigureAwait(false).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
            {
                throw new SolravioClientException(response);
            }
        }
        
        /// <summary>
        /// Maps the active format to its largest sample value: 2^8-1 for GREY and 2^16-1 for Y16.
        /// Any other format, or a null body, throws.
        /// </summary>
        public int GetMaxPixelFormatValue()
        {

            var response = _httpClient.GetAsync("/api/v4l2/pixel_format").ConfigureAwait(false).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
            {
                throw new SolravioClientException(response);
            }

            var pixelFormat = JsonSerializer.Deserialize<PixelFormat>(
                response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult(), _jsonOptions)?.Pixelformat;
            return pixelFormat switch
            {
                "GREY" => 255,
                "Y16" => 65535,
                _ => throw new SolravioClientException("Unsupported pixel format")
            };
        }
        
        
        /// <summary>
        /// Uses its own HttpClient, so host must be an absolute URI. It returns true only for a
        /// success status whose HTML contains the API banner text, compared ignoring case. Errors
        /// are logged and return false; a non-success status returns false without logging.
        /// </summary>
        public static bool VerifyCamera(string host, CancellationToken token)
        {
            try
            {
                using var httpClient = new HttpClient();

                var request = new HttpRequestMessage(HttpMethod.Get, host);
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("text/html"));

                var response = httpClient.Send(request, HttpCompletionOption.ResponseHeadersRead, token);

                if (response.IsSuccessStatusCode)
                {
                    var content = response.Content.ReadAsStringAsync(token).ConfigureAwait(false).GetAwaiter().GetResult();
                    return content.Contains("API for interacting with Solravio A/S cameras.", StringComparison.OrdinalIgnoreCase);
                }
            }
            catch (HttpRequestException ex)
            {
                Logger.Warn($"Network error: {ex.Message}");
            }
            catch (TaskCanceledException ex) when (ex.CancellationToken == token)
            {
                // Only cancellation through the caller's token lands here. A TaskCanceledException
                // from another source goes to the general handler below.
                Logger.Warn("Request was canceled.");
            }
            catch (Exception ex)
            {
                Logger.Warn($"Unexpected error: {ex.Message}");
            }

            return false;
        }
    }
}
